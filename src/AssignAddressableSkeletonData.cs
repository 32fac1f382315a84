/*
 * When the game is playing, loads a SkeletonDataAsset through the AddressablesManager, assigns it
 * to this object's SkeletonAnimation and rebuilds it with Initialize(true). Awake requests the
 * load only when such a component exists, OnCompleted assigns or releases the result, and
 * OnDestroy releases it only when assignment succeeded.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using Spine.Unity;

[ExecuteInEditMode]
public class AssignAddressableSkeletonData :  MonoBehaviour
{
    public AssetReference skeletonAssetData;
    public SkeletonAnimation skeleton;
    SkeletonDataAsset loadedAsset;
    bool loaded; // to know if releasing

    private void Awake()
    {
        if (Application.isPlaying)
        {
            if (skeleton == null)
            {
                skeleton = GetComponent<SkeletonAnimation>();
            }
            if (skeleton != null)
            {   
                ELLEDEX.AddressablesManager.LoadAsset<SkeletonDataAsset>(skeletonAssetData, OnCompleted);
            }
        }
    }

    void OnCompleted(IAsyncOperation<SkeletonDataAsset> op)
    {
        loadedAsset = op.Result;
        // Set before the checks so the success path can return early; every other path clears it
        // again below.
        loaded = true;
        if(loadedAsset!= null)
        {
            Debug.Log("found result");
            if(skeleton != null)
            {
                Debug.Log("assigning skeleton data");
                skeleton.skeletonDataAsset = op.Result;
                skeleton.Initialize(true);
                return;
            }
        }
        loaded = false;
        Debug.Log("could not find or assign the skeleton data");
        ELLEDEX.AddressablesManager.ReleaseAsset(loadedAsset);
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
