/*
 * Hooks the attached Button's click to the SceneInfoSubmarine singleton's LoadLastMapScene. If the
 * singleton is not there at Start, it retries once after half a second and logs an error if it is
 * still missing.
 */
using DORVEVO.Manager;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    public class LoadLastMapScene : MonoBehaviour
    {
    	// Use this for initialization
    	void Start ()
        {
            if (Singleton<SceneInfoSubmarine>.Instance != null)
                GetComponent<Button>().onClick.AddListener(Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene);
            else
                StartCoroutine(AddButtonListenerCR());
        }

        IEnumerator AddButtonListenerCR ()
        {
            // This is the only retry; the button stays without a listener if this check also
            // fails.
            yield return new WaitForSeconds(.5f);

            if (Singleton<SceneInfoSubmarine>.Instance != null)
                GetComponent<Button>().onClick.AddListener(Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene);
            else
                Debug.LogError("Could not retrieve scenesmanager instance", this.gameObject);
        }
    }
}
