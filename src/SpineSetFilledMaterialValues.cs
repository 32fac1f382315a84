/*
 * Applies a fill color and fill phase to this object's mesh material, by default once shortly
 * after start and afterwards whenever setValues is switched on.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class SpineSetFilledMaterialValues : MonoBehaviour
{
    [SerializeField, Range(0, 1)] private float phase;
    [SerializeField] private bool setValues = false;
    [SerializeField] private bool setOnStart = true;
    [SerializeField] private Color color = Color.white;

    IEnumerator Start()
    {
        // After the short wait, setOnStart decides whether Update applies the values.
        yield return new WaitForSeconds(0.1f);
        setValues = setOnStart;
    }

    void Update()
    {
        if (setValues)
        {
            SetColorAndPhase();
            // Clearing the flag makes each request apply once.
            setValues = false;
        }
    }

    public void SetColorAndPhase()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        // Accessing material gives this renderer its own material instance, so objects sharing the
        // original material are not changed.
        renderer.material.SetColor("_FillColor", color);
        renderer.material.SetFloat("_FillPhase", phase);
    }

    public void SetPhase()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        renderer.material.SetFloat("_FillPhase", phase);
    }

    public void SetColor()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        renderer.material.SetColor("_FillColor", color);
    }
}
