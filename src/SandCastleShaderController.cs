/*
 * Drives a vertical clip value, _YClip, on a main renderer and its secondary renderers through a
 * property block. Update pushes the amount only when it differs from the last pushed value, which
 * also lets Inspector edits apply in edit mode; SetYPosition and AnimateCastle push immediately.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class SandCastleShaderController : MonoBehaviour 
{

    #region params

    [Range(0,1)]public float yCastleAmount;

    private float lastYCastle;

    public Renderer rend;
    public Renderer[] secondaryRenderers;

    MaterialPropertyBlock mpb;

    public bool startHidden;

	#endregion

    void Start()
    {
    	mpb = new MaterialPropertyBlock();

        // Uses this object's own Renderer when none is assigned in the Inspector.
        if(rend == null) rend = GetComponent<Renderer>();
    }

    void Update()
    {
        // lastYCastle starts at 0, so an amount of 0 at start is not pushed here.
        if(lastYCastle != yCastleAmount)
        {
            if(rend == null)
            {
                // The error repeats every frame while the amount differs, since lastYCastle is not
                // updated on this path.
                Debug.LogError("No sprite renderer found for sandcastle", gameObject);
                return;
            }

            UpdateYPosition();

            lastYCastle = yCastleAmount;
        }
    }

    public void SetYPosition( float y )
    {
        yCastleAmount = y;
        UpdateYPosition();
    }

    public void AnimateCastle( float time, float delay, UnityAction onComplete = null )
    {
        Debug.Log("ANIMATING");
        Debug.Log("delay: " + delay);

        // Tweens the amount from 0 to 1 over time seconds after delay; the second callback invokes
        // onComplete when one is given.
        ELLEDEX.Tween.Launch(LeanTween.value(gameObject, 0, 1, time).setDelay(delay).setOnUpdate( (float value) => {
            SetYPosition(value);
        }) , () => {
            if(onComplete != null)
            {
                onComplete.Invoke();
            }
        });
    }

    public void UpdateYPosition()
    {
        if(mpb == null)
        {
            mpb = new MaterialPropertyBlock();
        }

         rend.GetPropertyBlock(mpb);

        mpb.SetFloat("_YClip", yCastleAmount);

        rend.SetPropertyBlock(mpb);


        for (int i = 0; i < secondaryRenderers.Length; i++)
        {
            if(secondaryRenderers[i] == null)
            {
                continue;
            }

            // Reading each secondary renderer's own block into the shared mpb replaces the main
            // renderer's data, so only _YClip carries across.
            secondaryRenderers[i].GetPropertyBlock(mpb);
            mpb.SetFloat("_YClip", yCastleAmount);

            secondaryRenderers[i].SetPropertyBlock(mpb);

        }
    }
}
