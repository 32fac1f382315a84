using CR.Interfaces;
using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// One finger tracked by TouchManagerCR: its id, world position, the interactable it holds (if
    /// any) and the collider it began on.
    /// </summary>
    [System.Serializable]
    public class TouchInfoCR
    {
        public int touchID;
        public Vector3 touchPos;
        public bool isUsingTouch;
        public bool isMovingCar;
        public IInteractable interactableSelected;
        public Transform interactableTransform;
        public Collider2D touchCol;

        public TouchInfoCR()
        {
        }

        public TouchInfoCR(int touchID)
        {
            this.touchID = touchID;
        }

        public TouchInfoCR(int touchID, Vector3 touchPos, bool isUsingTouch)
        {
            this.touchID = touchID;
            this.touchPos = touchPos;
            this.isUsingTouch = isUsingTouch;
        }

        public TouchInfoCR(IInteractable interactableSelected, int touchID, Vector3 touchPos, Collider2D touchCol, bool isUsingTouch)
        {
            this.interactableSelected = interactableSelected;
            this.touchID = touchID;
            this.touchPos = touchPos;
            this.touchCol = touchCol;
            this.isUsingTouch = isUsingTouch;
        }

        /// <summary>
        /// The same finger on the same collider (or both on none) is the same touch.
        /// </summary>
        public override bool Equals(object obj)
        {
            TouchInfoCR other = obj as TouchInfoCR;
            return other != null && other.touchID == touchID && other.touchCol == touchCol;
        }

        public override int GetHashCode()
        {
            return touchID;
        }
    }
}
