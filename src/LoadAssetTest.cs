/*
 * Test component: ticking load in the Inspector loads the GameObject at address through the
 * AddressablesManager and, on success, instantiates a copy of it.
 */
using UnityEngine;
using ELLEDEX;
using UnityEngine.ResourceManagement;
using UnityEngine.AddressableAssets;


public class LoadAssetTest : MonoBehaviour
{
    public string address;
    public bool load;
    void Update()
    {
        if(load)
        {
            LoadAsset();
        }
        // Cleared every frame, so each tick triggers one load.
        load = false;
    }

    void LoadAsset()
    {
        AddressablesManager.LoadAsset<GameObject>(address, OnFinished);
    }

    void OnFinished(IAsyncOperation<GameObject> op)
    {
        if (op.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log("Succeed!");
            Instantiate(op.Result);
        } else
        {
            Debug.LogError("ERROR!");
        }
    }
}
