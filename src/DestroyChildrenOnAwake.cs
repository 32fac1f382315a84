using UnityEngine;

/// <summary>
/// This class if for destroying all child objects from a parent, on editor view we can't see the child objects 
/// on its parent also with this we can debug all in the hierarchy
/// </summary>
public class DestroyChildrenOnAwake : MonoBehaviour
{
    private void Awake()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = this.transform.childCount - 1; i >= 0; i--)
        {
            // Destroy the child object
            Destroy(this.transform.GetChild(i).gameObject);
        }

        // Only this component is removed; the GameObject itself stays.
        Destroy(this);
    }
}
