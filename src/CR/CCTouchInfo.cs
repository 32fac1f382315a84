using CR.Interfaces;
using CR.Managers;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// Finds the touch of TouchManagerCR that an object holds: with multitouch, the tracked touch whose
    /// interactable sits on the object (or whose touched transform is the object or below it); in
    /// single-touch mode, the held selection.
    /// </summary>
    public static class CCTouchInfo
    {
        public static TouchInfoCR GetCurrentTouchInfo(Transform owner)
        {
            TouchManagerCR manager = TouchManagerCR.Instance;
            if (manager == null || owner == null)
                return null;

            if (manager.allowMultitouch)
            {
                for (int i = 0; i < manager.currentTouches.Count; i++)
                {
                    TouchInfoCR info = manager.currentTouches[i];
                    Component component = info.interactableSelected as Component;
                    if ((component != null && component.transform == owner)
                        || (info.interactableTransform != null && info.interactableTransform.IsChildOf(owner)))
                        return info;
                }
                return null;
            }

            Component selected = manager.currentInteractableSelected as Component;
            if (selected == null || selected.transform != owner)
                return null;
            return SingleTouchInfo(manager);
        }

        public static TouchInfoCR GetCurrentInfo(IInteractable interactable)
        {
            TouchManagerCR manager = TouchManagerCR.Instance;
            if (manager == null || interactable == null)
                return null;

            if (manager.allowMultitouch)
            {
                for (int i = 0; i < manager.currentTouches.Count; i++)
                {
                    if (manager.currentTouches[i].interactableSelected == interactable)
                        return manager.currentTouches[i];
                }
                return null;
            }

            return manager.currentInteractableSelected == interactable ? SingleTouchInfo(manager) : null;
        }

        /// <summary>
        /// World position of the object's touch (zero when it holds none).
        /// </summary>
        public static Vector3 GetCurrentTouchPosition(this Transform owner, bool unused = false)
        {
            TouchInfoCR info = GetCurrentTouchInfo(owner);
            return info != null ? info.touchPos : Vector3.zero;
        }

        public static int GetCurrentTouchID(Transform owner)
        {
            TouchInfoCR info = GetCurrentTouchInfo(owner);
            return info != null ? info.touchID : -1;
        }

        /// <summary>
        /// Lets go of the object's touch: the finger stays tracked until it lifts, holding nothing, so
        /// it gets no more calls (OnTouchEnded is called now only when asked).
        /// </summary>
        public static void ForceTouchEnd(Transform owner, bool callEnded)
        {
            TouchInfoCR info = GetCurrentTouchInfo(owner);
            if (info == null || info.interactableSelected == null)
                return;

            if (callEnded)
                info.interactableSelected.OnTouchEnded();

            if (TouchManagerCR.Instance.allowMultitouch)
            {
                info.interactableSelected = null;
                info.interactableTransform = null;
                info.touchCol = null;
                info.isUsingTouch = false;
            }
        }

        static TouchInfoCR SingleTouchInfo(TouchManagerCR manager)
        {
            Collider2D col = manager.currentColliderTouched;
            TouchInfoCR info = new TouchInfoCR(manager.currentInteractableSelected, manager.CurrentSingleTouchID, manager.ActiveTouchPos, col, true);
            info.interactableTransform = col != null ? col.transform : null;
            return info;
        }
    }
}
