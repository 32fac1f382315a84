using UnityEngine;

/// <summary>
/// Move the gameobject to dont destroy on loadscene
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    public bool destroyWhenResetingJALRITO = true;

    private void Awake()
    {
        // Unity applies DontDestroyOnLoad to root GameObjects only.
        DontDestroyOnLoad(this.gameObject);
        // When the flag is on, the object is also recorded in
        // AddressablesManager.dontDestroyOnLoadGameObjects.
        if (destroyWhenResetingJALRITO)
            ELLEDEX.AddressablesManager.dontDestroyOnLoadGameObjects.Add(gameObject);
    }

}
