/*
 * Button handler that downloads the dependencies of an addressable scene, shows the progress on a
 * fill image and optional text, and then calls ScenesManager.Instance.FadeAndLoadScene with the
 * scene reference. Clicking calls DownloadAndLoadScene, which starts a small scale tween and the
 * preload. Update polls the stored operation each frame while m_loading is set. OnCatalogueLoaded
 * reports the outcome and releases the operation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using DG.Tweening;
using ELLEDEX;

[RequireComponent(typeof(Button))]
public class DownloadAndLoadGameBundle : MonoBehaviour
{
    public AssetReference sceneToLoad;
    public Image percentageImage;
    /// <summary>
    /// Last progress read from the operation, in the 0 to 1 range that fillAmount uses.
    /// </summary>
    public float time;
    public string dataPathForCatalogs;
    public Text debugText;

    bool m_loading;
    IAsyncOperation op;

    private void Start()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(DownloadAndLoadScene);
    }

    private void Update()
    {
        if (m_loading && op != null)
        {
            time = op.PercentComplete;

            if (percentageImage != null)
            {
                percentageImage.fillAmount = time;
            }


            // because it s very extremeley close but not really 1, it gets stuck
            if (time >= 0.995f)
            {
                if (percentageImage != null)
                {
                    percentageImage.fillAmount = 1f;
                }
                // The text below is still written on this frame, so it can end showing a value
                // such as 99.6 rather than 100.
                m_loading = false;
            }

            if (debugText != null)
            {
                debugText.text = "loading: " + (time * 100).ToString() + "%";
            }
        }
    }

    void DownloadAndLoadScene()
    {
        m_loading = true;

        Debug.Log("started loading");

        if (debugText != null)
        {
            debugText.text = "started loading";
        }

        // Grows the button to 1.25 times its current x scale over half a second, applied to all
        // axes. For example, an x scale of 0.8 becomes a uniform 1.0.
        transform.DOScale(transform.localScale.x * 1.25f, 0.5f).SetEase(Ease.OutElastic);
        op = ELLEDEX.AddressablesManager.PreloadDependencies(sceneToLoad, OnCatalogueLoaded);
    }


    void OnSceneLoaded (IAsyncOperation operation)
    {
        ScenesManager.Instance.FadeAndLoadScene(sceneToLoad, true, true);
    } 

    //Process after the catalogs are loaded
    void OnCatalogueLoaded(IAsyncOperation operation)
    {
        if (operation.Status == AsyncOperationStatus.Succeeded)
        {
            if (debugText != null)
            {
                debugText.text = "Load Catalogs: operation succeeded! Loading Scene";
            }

            Debug.Log("Load Catalogs: operation succeeded! Loading Scene");
            ScenesManager.Instance.FadeAndLoadScene(sceneToLoad, true, true);
        }
        else if(operation.Status == AsyncOperationStatus.Failed)
        {
            if (debugText != null)
            {
                debugText.text = "operation failed";
            }

            Debug.Log("operation failed");
        }
        else
        {
            if (debugText != null)
            {
                debugText.text = "operation is none ???";
            }

            Debug.Log("operation is none ???");
        }

        op.Release();
    }

}
