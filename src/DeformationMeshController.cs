using UnityEngine;

// This component is used to control the bottom effect shader in a controlled way.
[ExecuteInEditMode]
public class DeformationMeshController : MonoBehaviour
{
    public bool update;
    public bool useSpriteTexture;
    public Texture texture;
    public Sprite sprite;
    public Vector2 tiling = Vector3.one;
    public Vector2 offset = Vector3.zero;
    public bool useCustomColor = false;
    public Color color;
    public bool setTilingAndOffset;

    public float Speed;
    [Range(0, 2)]
    public float Frequency;
    [Range(0, 1)]
    public float Amplitude;

    public bool useTransformForBottom = true;
    public Transform bottomEffectPosition;
    public float bottomLocalPosition = -2f;

    private Renderer rend;
    private MaterialPropertyBlock mpb;
    private bool isSpriteRenderer;
    private bool init;
    Texture2D spriteTexture;


    private void Awake()
    {
        init = false;
    }

    void OnEnable()
    {
        

        rend = GetComponent<Renderer>();
        isSpriteRenderer = GetComponent<SpriteRenderer>() != null;

        // The copy is made on every enable, and a sprite must be assigned whenever
        // useSpriteTexture is set.
        if(useSpriteTexture)
        {
            // The sprite's part of its atlas is copied into its own texture so the shader can
            // sample it as the whole texture; GetPixels needs a readable source texture.
            spriteTexture = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);

            Color[] pixels = sprite.texture.GetPixels((int)sprite.textureRect.x,
                                                    (int)sprite.textureRect.y,
                                                    (int)sprite.textureRect.width,
                                                    (int)sprite.textureRect.height);

            spriteTexture.SetPixels(pixels);
            spriteTexture.Apply();
        }

        

        // This check comes after the texture copy, so the copy is made even when no renderer is
        // found.
        if (rend == null)
        {
            Debug.LogError("No renderer found!");
            return;
        }

        // Use Material Property blocks so there are no more instances.
        mpb = new MaterialPropertyBlock();

        // Either method whether we are in Game or Editor.
        if (Application.isPlaying)
            SetValues(true);
        else
            SetDefaultValues();

        // Update does nothing until OnEnable has fully run, and it stays inert if no renderer was
        // found.
        init = true;
    }

    void Update()
    {
        if (!init)
            return;

        if (!Application.isPlaying)
        {
            // If we are not in game and mpb is null create a new instance.
            if (mpb == null)
                mpb = new MaterialPropertyBlock();

            // Set the default values.
            SetDefaultValues();
        }
        else
        {
            // Update the effect in Editor if we want.
            if (Application.isEditor && update)
                SetValues(true);
        }
    }

    // If we are going to include height positions and texture.
    public void SetValues(bool includeTextureAndEffectTransform)
    {
        // If we have not started yet.
        if (mpb == null)
            return;

        // The current block is read first so that properties not set here are kept.
        rend.GetPropertyBlock(mpb);

        // SpriteRenderers supply their own texture, so texture, tiling and colour are only set on
        // other renderers.
        if (includeTextureAndEffectTransform && !isSpriteRenderer)
        {
            // Texture
            mpb.SetTexture("_MainTex", useSpriteTexture ? spriteTexture : texture);

            if(setTilingAndOffset)
                mpb.SetVector("_MainTex_ST", new Vector4(tiling.x, tiling.y, offset.x, offset.y));
            
            // Custom color, used for the green footbridge.
            mpb.SetFloat("_CustomColor", useCustomColor ? 1 : 0);
            if (useCustomColor)
                mpb.SetColor("_Color", color);
        }


        // Wave values, frequency, amplitude and height.
        mpb.SetFloat("_Speed", Speed);
        mpb.SetFloat("_Frequency", Frequency);
        mpb.SetFloat("_Amplitude", Amplitude);

        // Only if we have to change the effect bottom position
        if (includeTextureAndEffectTransform)
        {
            // Checking if we are using a transform or a serialized value.
            if (useTransformForBottom && bottomEffectPosition != null)
                mpb.SetFloat("_StartPos", bottomEffectPosition.transform.localPosition.y);
            else
                mpb.SetFloat("_StartPos", bottomLocalPosition);
        }
        

        // Apply changes.
        rend.SetPropertyBlock(mpb);
    }

    /// <summary>
    /// In edit mode speed, frequency and amplitude are set to zero, so the mesh shows undeformed
    /// while the texture and bottom position still preview.
    /// </summary>
    private void SetDefaultValues()
    {
        // If we have not started yet.
        if (mpb == null)
            return;

        rend.GetPropertyBlock(mpb);

        // Texture
        if (!isSpriteRenderer)
        {
            if(setTilingAndOffset)
                mpb.SetVector("_MainTex_ST", new Vector4(tiling.x, tiling.y, offset.x, offset.y));
            mpb.SetTexture("_MainTex", useSpriteTexture ? spriteTexture : texture);
            // Custom color.
            mpb.SetFloat("_CustomColor", useCustomColor ? 1 : 0);
            if (useCustomColor)
                mpb.SetColor("_Color", color);
        }
        
        // Wave values.
        mpb.SetFloat("_Speed", 0);
        mpb.SetFloat("_Frequency", 0);
        mpb.SetFloat("_Amplitude", 0);
        // Check whether we are using a transform or a serialized value.
        if (useTransformForBottom && bottomEffectPosition != null)
            mpb.SetFloat("_StartPos", bottomEffectPosition.transform.localPosition.y);
        else
            mpb.SetFloat("_StartPos", bottomLocalPosition);
        // Apply changes.
        rend.SetPropertyBlock(mpb);
    }
}
