/*
 * Implements the touch-drag interface. It reports whether dragging is allowed and whether a
 * Rigidbody2D is used, and tracks an isDragging flag. On release, it passes the release velocity
 * to an optional callback and can switch the body to Dynamic.
 */
using System;
using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Class to be attached to draggable objects that must have a somewhat bouncy behaviour 
/// </summary>
public class DraggableObject : MonoBehaviour, ITouchDraggable
{
    public  bool isDragging;
    public  bool allowDrag                    = true;
    public  bool useRigidbody2D;
    public  bool fallOnFinishedTouch;
    /// <summary>
    /// Receives this GameObject and the x and y of the release velocity in screen units.
    /// </summary>
    public UnityAction<GameObject, float, float> OnDragEndedAction;

    #region VELREVIA Interface
    public Transform Transform()
    {
        return transform;
    }


    public bool AllowDrag()
    {
        return allowDrag;
    }

    public void OnDragBegan()
    {
        isDragging = true;
    }

    public void OnDragEnded(float velocityXScreen, float velocityYScreen)
    {
        isDragging = false;

        if (OnDragEndedAction != null)
        {
            OnDragEndedAction(gameObject, velocityXScreen, velocityYScreen);
        }
        if (fallOnFinishedTouch)
        {
            // Switching to Dynamic hands the object to physics after release; an object without a
            // Rigidbody2D is left as it is.
            if (GetComponent<Rigidbody2D>() != null)
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
    }

    public void OnDragUpdated()
    {
    }

    public bool UseRigidbody2D()
    {
        return useRigidbody2D;
    }
    #endregion
}
