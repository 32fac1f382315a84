/*
 * Test component that loads every Sprite under spriteReference through the AddressablesManager and
 * shows the one at position index on rendToAssign. Setting load starts one request, and the
 * callback checks the status and the list length before assigning.
 */
using System.Collections.Generic;
using UnityEngine;
using ELLEDEX;
using UnityEngine.ResourceManagement;
using UnityEngine.AddressableAssets;




public class LoadMultipleSpritesAddressableTest : MonoBehaviour
{
    public string spriteReference;
    public int index;
    public SpriteRenderer rendToAssign;

    public bool load;

    void Update()
    {
        // Nothing is requested without a target, and load stays set until one is given.
        if(rendToAssign == null)
        {
            return;
        }
        if(load)
        {
            AddressablesManager.LoadAssets<Sprite>(spriteReference, 
                                                    null,
                                                    (IAsyncOperation<IList<Sprite>> op) 
                                                    => 
                                                    {
                                                        if (op.Status == AsyncOperationStatus.Succeeded)
                                                        {
                                                            IList<Sprite> spriteList = op.Result;
                                                            // For example, with 3 sprites loaded, index 2
                                                            // assigns the third one and index 3 logs an error.
                                                            if(spriteList.Count > index)
                                                            {
                                                                rendToAssign.sprite = spriteList[index];
                                                            } else
                                                            {
                                                                Debug.LogError("NOT FOUND WITH THIS INDEX!");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Debug.LogError("EERROL");
                                                        }
                                                    });
            // Cleared right after the request, so it is not repeated on later frames while the
            // load is pending.
            load = false;
        }
    }
}
