/*
 * Turns the assigned ScrollRect off while this object is selected by the event system and back on
 * when it is deselected. With no scroller assigned, both events do nothing.
 */
namespace CR
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UnableRectTransformIfPointerIsOver : MonoBehaviour, ISelectHandler, IDeselectHandler, IEventSystemHandler
    {
        public ScrollRect scroller;

        public void OnDeselect(BaseEventData eventData)
        {
            if (this.scroller)
            {
                this.scroller.enabled = true;
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (this.scroller)
            {
                this.scroller.enabled = false;
            }
        }
    }
}
