/*
 * Scrolls the horizontal offset of the _ForegroundMask texture on shared materials, so every
 * renderer using them moves together, while each material keeps the y offset it had at Start.
 */
using UnityEngine;

public class MoveWaterShaderOffset : MonoBehaviour
{

    [SerializeField] Material[] sharedMaterials;
                     float[]    yOffsets;

    public float scrollSpeed = 0.5f;

    [SerializeField] float offset;

    void Start()
    {
        yOffsets = new float[sharedMaterials.Length];
        for (int i = 0; i < yOffsets.Length; i++)
        {
            yOffsets[i] = sharedMaterials[i].GetTextureOffset("_ForegroundMask").y;
        }
        offset = 0;
    }

    void Update()
    {
        offset += Time.deltaTime * scrollSpeed;

        // Wraps into the 0 to 1 range: 0.99 plus 0.02 gives 1.01, which resets to 0, and a
        // negative scrollSpeed wraps from below 0 up to 1.
        if(offset <= 0)
        {
            offset = 1;
        }
        else if (offset >= 1)
        {
            offset = 0;
        }

        for (int i = 0; i < sharedMaterials.Length; i++)
        {
            sharedMaterials[i].SetTextureOffset("_ForegroundMask", new Vector2(offset, yOffsets[i]));
        }
    }
}
