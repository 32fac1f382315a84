/*
 * When the game is playing, loads an SVG asset through the AddressablesManager and puts it on this
 * object's SVGRenderer, or on its SVGImage when no renderer is found. Awake decides whether to
 * request the load, OnCompleted receives the result and assigns it, and OnDestroy hands the asset
 * back only if OnCompleted managed to assign it, which the loaded flag records.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using SVGImporter;

[ExecuteInEditMode]
public class AssignAddressableSVGAsset :  MonoBehaviour
{
    public AssetReference svgAssetRef;
    public SVGRenderer rend;
    public SVGImage uiRend;
    bool loaded; // to know if releasing
    SVGAsset loadedAsset;

    /// <summary>
    /// When true, a load is requested only if the renderer or UI image found has no vector graphics
    /// yet. When false, the load is requested even if neither component is found.
    /// </summary>
    public bool loadOnlyIfVectorGraphicsIsNull = true;

    private void Awake()
    {
        if (Application.isPlaying)
        {
            if (rend == null)
            {
                rend = GetComponent<SVGRenderer>();
            }
            if (rend == null)
            {
                uiRend = GetComponent<SVGImage>();
            }

            if (!loadOnlyIfVectorGraphicsIsNull || (rend != null && rend.vectorGraphics == null) || (uiRend != null && uiRend.vectorGraphics == null))
            {
                ELLEDEX.AddressablesManager.LoadAsset<SVGAsset>(svgAssetRef, OnCompleted);
            }
        }
    }

    void OnCompleted(IAsyncOperation<SVGAsset> op)
    {
        Debug.Log("Svg ref loaded!");
        loadedAsset = op.Result;
        if (rend == null)
        {
            rend = GetComponent<SVGRenderer>();
        }
        if (rend)
        {
            rend.vectorGraphics = loadedAsset;
            loaded = true;
        }
        else
        {
            if (uiRend == null)
            {
                uiRend = GetComponent<SVGImage>();
            }
            if (uiRend != null)
            {
                uiRend.vectorGraphics = loadedAsset;
                loaded = true;
            }
            else
            {
                // No component can take the asset, so it is released at once rather than held
                // until OnDestroy.
                ELLEDEX.AddressablesManager.ReleaseAsset(loadedAsset);
                loadedAsset = null;
            }
        }
    }

    private void OnDestroy()
    {
        if (loaded)
        {
            ELLEDEX.AddressablesManager.ReleaseAsset(loadedAsset);
            loadedAsset = null;
        }
    }
}
