/*
 * Makes a horizontal ScrollRect scroll endlessly by moving child items that leave one side of the
 * view over to the other side. InitScroller configures the ScrollRect and starts InitScrollerCR.
 * Over several end-of-frame waits, that coroutine resets the content position, hooks OnScroll to
 * the ScrollRect's value changes, collects the children into items and computes xMargin from child
 * positions. Once scrollerPrepared is set, each scroll change runs UpdateScrollLooper, which
 * shifts items by xMargin. When xMargin is smaller than the root canvas width, looping is switched
 * off and the ScrollRect is clamped instead.
 */
namespace CR
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [ExecuteInEditMode, RequireComponent(typeof(ScrollRect))]
    public class UIScrollLooperCR : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IEventSystemHandler
    {
        /// <summary>
        /// Screen position where the current drag began; OnEndDrag compares it with the end
        /// position.
        /// </summary>
        private Vector3 startPos;
        /// <summary>
        /// Set true only at the end of InitScrollerCR; UpdateScrollLooper does nothing while it is
        /// false.
        /// </summary>
        private bool scrollerInit;
        public ScrollRect scrollRect;
        public BasicGridLayout gridLayout;
        public bool autoInitOnAwake;
        /// <summary>
        /// Vertical anchored position that ResetStartPositionValues puts the content back to.
        /// </summary>
        public float yPos;
        /// <summary>
        /// RectTransforms of the content's children in child order, rebuilt by InitScrollerCR and
        /// UpdateNumberOfItem.
        /// </summary>
        private List<RectTransform> items = new List<RectTransform>();
        private Vector2 anchoredPos;
        private float oldposX;
        public bool testInit;
        /// <summary>
        /// Distance an item is shifted when it wraps; set from GetTotalWidthElements during
        /// initialization.
        /// </summary>
        [SerializeField]
        private float xMargin;
        /// <summary>
        /// Gates OnScroll. It becomes true only after onFinished has run, so scrolling caused
        /// inside that callback does not wrap items.
        /// </summary>
        public bool scrollerPrepared;
        /// <summary>
        /// Largest pointer travel, in screen units, between drag start and drag end that OnEndDrag
        /// treats as a click.
        /// </summary>
        public float scrollMaxDistanceToClickElement = 50f;

        public float XMargin => this.xMargin;

        public int ContentChildCount
        {
            get
            {
                // Returns 0 instead of failing when no ScrollRect or no content is assigned.
                if ((this.scrollRect == null) || (this.scrollRect.content == null))
                {
                    return 0;
                }
                return this.scrollRect.content.childCount;
            }
        }

        private void Awake()
        {
            // The component also runs in edit mode, so automatic setup happens only in play mode.
            if (Application.isPlaying && this.autoInitOnAwake)
            {
                this.InitScroller(true, null);
            }
        }

        private void Update()
        {
        }

        public void InitScroller(bool setToStartPos = true, UnityAction onFinished = null)
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the object is activated
            // before StartCoroutine below.
            if (!base.gameObject.activeInHierarchy)
            {
                base.gameObject.SetActive(true);
            }
            this.scrollRect = base.GetComponent<ScrollRect>();
            // Unrestricted movement lets the content move past its bounds, so wrapped items can
            // keep scrolling; InitScrollerCR may clamp it later.
            this.scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
            this.scrollRect.horizontal = true;
            this.scrollRect.vertical = false;
            this.items.Clear();
            base.StartCoroutine(this.InitScrollerCR(onFinished));
        }

        public void LimitScroll()
        {
            ScrollRect scrollRect = base.GetComponent<ScrollRect>();
            // Switches to elastic movement, so the content springs back inside its bounds.
            scrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        public void ResetStartPositionValues(bool animateHideLeftArrow)
        {
            Debug.Log("SETTING TO START POS: " + base.gameObject.name);
            // Puts the content back at x 0 and the stored yPos, then lets the grid layout
            // reposition the children.
            this.scrollRect.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, this.yPos);
            this.gridLayout.PlaceChildElements();
        }

        /// <summary>
        /// Rebuilds items from the current content children without touching listeners, margins or
        /// positions.
        /// </summary>
        public void UpdateNumberOfItem()
        {
            ScrollRect component = base.GetComponent<ScrollRect>();
            this.items.Clear();
            for (int i = 0; i < component.content.childCount; i++)
            {
                RectTransform item = component.content.GetChild(i).GetComponent<RectTransform>();
                this.items.Add(item);
            }
        }

        /// <summary>
        /// Example with xMargin 1000 and an item 200 wide: at local x 850, which exceeds 800, the
        /// item moves left by 1000 to -150. At local x -250, which is below -200, it moves right by
        /// 1000 to 750. Positions between the two thresholds are left alone.
        /// </summary>
        public void UpdateScrollLooper()
        {
            if ((this.scrollerInit && (this.items.Count > 0)) && (this.items[0] != null))
            {
                for (int i = 0; i < this.scrollRect.content.childCount; i++)
                {
                    // The item's world position is converted into the ScrollRect's local space, so
                    // both thresholds are measured against the viewport rather than against the
                    // scrolled content.
                    if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).x > (this.xMargin - this.items[i].sizeDelta.x))
                    {
                        this.anchoredPos = this.items[i].anchoredPosition;
                        this.anchoredPos.x -= this.xMargin;
                        this.items[i].anchoredPosition = this.anchoredPos;
                    }
                    else if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).x < -this.items[i].sizeDelta.x)
                    {
                        this.anchoredPos = this.items[i].anchoredPosition;
                        this.anchoredPos.x += this.xMargin;
                        this.items[i].anchoredPosition = this.anchoredPos;
                    }
                }
            }
        }

        /// <summary>
        /// Registered on the ScrollRect's onValueChanged. The scroll position passed in is ignored
        /// and every item is rechecked.
        /// </summary>
        private void OnScroll(Vector2 pos)
        {
            if (this.scrollerPrepared)
            {
                this.UpdateScrollLooper();
            }
        }

        /// <summary>
        /// Each yield waits for the end of a frame, so each following step runs after that frame
        /// has finished rendering. scrollerInit and scrollerPrepared stay false until the last
        /// step, which keeps UpdateScrollLooper and OnScroll idle during setup. Any early exit
        /// leaves both flags false.
        /// </summary>
        public IEnumerator InitScrollerCR(UnityAction onFinished = null)
        {
            this.scrollerPrepared = false;
            Debug.Log("RESETING SCROLLER:  " + base.gameObject.name);
            this.scrollerInit = false;
            this.items.Clear();
            yield return new WaitForEndOfFrame();

            this.scrollRect = base.GetComponent<ScrollRect>();
            if (!this.scrollRect)
            {
                yield break;
            }
            this.ResetStartPositionValues(false);
            this.scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
            // Clearing listeners first keeps repeated initialization from registering OnScroll
            // more than once.
            this.scrollRect.onValueChanged.RemoveAllListeners();
            this.scrollRect.onValueChanged.AddListener(new UnityAction<Vector2>(this.OnScroll));
            yield return new WaitForEndOfFrame();

            this.items.Clear();
            Transform content = this.scrollRect.content;
            for (int i = 0; i < content.childCount; i++)
            {
                this.items.Add(content.GetChild(i).GetComponent<RectTransform>());
            }
            // With no children there is nothing to loop, so setup stops here and the scroller
            // stays unprepared.
            if (content.childCount <= 0)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();

            try
            {
                // If this throws, xMargin keeps its previous value and setup carries on.
                this.xMargin = this.GetTotalWidthElements();
            }
            catch
            {
                Debug.LogError("something went wrong when assigning xMargin for UIScrollLooper. Out of index");
            }
            // Width of the root object's RectTransform, taken as the visible canvas width.
            float canvasWidth = base.transform.root.GetComponent<RectTransform>().sizeDelta.x;
            // Content narrower than the canvas has nothing off-screen to wrap, so OnScroll is
            // detached and scrolling is clamped.
            if (this.xMargin < canvasWidth)
            {
                this.scrollRect.onValueChanged.RemoveAllListeners();
                this.scrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
            yield return new WaitForEndOfFrame();

            this.scrollerInit = true;
            if (onFinished != null)
            {
                onFinished();
            }
            this.scrollerPrepared = true;
        }

        /// <summary>
        /// Scans from the end for the last child that is active in the hierarchy, then adds its
        /// anchored x to the first child's anchored x. Example: a last active child at x 900 and a
        /// first child at x 100 give 1000. If no child is active, index 0 is used for both terms.
        /// </summary>
        public float GetTotalWidthElements()
        {
            int num = 0;
            for (int i = this.scrollRect.content.childCount - 1; i >= 0; i--)
            {
                if ((this.scrollRect.content.GetChild(i) != null) && this.scrollRect.content.GetChild(i).gameObject.activeInHierarchy)
                {
                    num = i;
                    break;
                }
            }
            return (this.scrollRect.content.GetChild(num).GetComponent<RectTransform>().anchoredPosition.x + this.scrollRect.content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x);
        }

        public void SetToLocalPosition(float localXPos)
        {
            // Changes only the content's local x and keeps its y and z.
            this.scrollRect.content.localPosition = new Vector3(localXPos, this.scrollRect.content.localPosition.y, this.scrollRect.content.localPosition.z);
        }

        public void OnBeginDrag(PointerEventData data)
        {
            this.startPos = data.position;
        }

        public void OnEndDrag(PointerEventData data)
        {
            // Distance in screen units between where the drag started and where it ended.
            float num = Vector2.Distance(this.startPos, data.position);
            if (num < this.scrollMaxDistanceToClickElement)
            {
            }
        }
    }
}
