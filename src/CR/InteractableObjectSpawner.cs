using UnityEngine;

namespace CR
{
    /// <summary>
    /// Spawner of draggable objects on the road; it spawns only while interactable (not while
    /// something covers it).
    /// </summary>
    public class InteractableObjectSpawner : MonoBehaviour
    {
        bool isInteractable = true;
        public bool IsInteractable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }
    }
}
