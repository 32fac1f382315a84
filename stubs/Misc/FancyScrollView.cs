// Stand-in for FancyScrollView (the UI Extensions scroll view with cells, not on this machine): cells made from the cell object, given data by index and a position on a 0..1 track; a position controller scrolled by ScrollTo and drags.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        [field: NonSerialized] public int DataIndex { get; set; }

        public virtual void SetContext(TContext context) { }
        public virtual void SetVisible(bool visible) => gameObject.SetActive(visible);
        // Called when the cell takes an item to show.
        public virtual void OnSetVisible(TData itemData) { }
        public virtual void UpdateContent(TData itemData) { }
        // The cell's place on the view's track: 0 at one end, 1 at the other.
        public virtual void UpdatePosition(float position) { }
    }

    // Positions are in items: position p puts item p at cellOffset on the track, its neighbours cellInterval apart.
    public class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        [SerializeField] float cellInterval = 0.25f;
        [SerializeField] float cellOffset = 0.5f;
        [SerializeField] protected bool loop;
        [SerializeField] GameObject cellBase;
        public bool update;

        [NonSerialized] protected List<TData> cellData = new List<TData>();
        [NonSerialized] protected TContext context;
        [NonSerialized] readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();
        [NonSerialized] float currentPosition;

        protected virtual void Awake()
        {
            if (cellBase != null) cellBase.SetActive(false);
        }

        // Also hands the context to the cells already made.
        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (var cell in cells) cell.SetContext(context);
        }

        public Transform GetCellsParent() => cellBase != null && cellBase.transform.parent != null ? cellBase.transform.parent : transform;

        protected void UpdateContents() => Refresh(currentPosition, true);

        protected void UpdatePosition(float position) => Refresh(position, false);

        void Refresh(float position, bool contentsToo)
        {
            currentPosition = position;
            if (cellInterval <= 0f || cellBase == null) return;
            float first = position - cellOffset / cellInterval;
            int firstIndex = (int)Math.Ceiling(first);
            float firstPlace = (firstIndex - first) * cellInterval;
            int count = 0;
            for (float place = firstPlace; place <= 1f; place += cellInterval) count++;
            while (cells.Count < count) cells.Add(CreateCell());

            var shown = new HashSet<FancyScrollViewCell<TData, TContext>>();
            int items = cellData?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                int index = firstIndex + i;
                if (items == 0 || (!loop && (index < 0 || index >= items))) continue;
                var cell = cells[Mod(index, cells.Count)];
                int dataIndex = loop ? Mod(index, items) : index;
                bool takesItem = !cell.gameObject.activeSelf || cell.DataIndex != dataIndex;
                shown.Add(cell);
                cell.SetVisible(true);
                if (takesItem)
                {
                    cell.DataIndex = dataIndex;
                    cell.OnSetVisible(cellData[dataIndex]);
                }
                if (takesItem || contentsToo) cell.UpdateContent(cellData[dataIndex]);
                cell.UpdatePosition(firstPlace + i * cellInterval);
            }
            foreach (var cell in cells)
                if (!shown.Contains(cell)) cell.SetVisible(false);
        }

        FancyScrollViewCell<TData, TContext> CreateCell()
        {
            if (cellBase.activeSelf) cellBase.SetActive(false); // the template itself stays hidden
            GameObject cellObject = Instantiate(cellBase, GetCellsParent(), false);
            cellObject.SetActive(true);
            var cell = cellObject.GetComponent<FancyScrollViewCell<TData, TContext>>();
            cell.SetContext(context);
            cell.SetVisible(false);
            return cell;
        }

        static int Mod(int a, int n) => (a % n + n) % n;
    }

    public class ScrollPositionController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class UpdatePositionEvent : UnityEvent<float> { }
        [Serializable] public class ItemSelectedEvent : UnityEvent<int> { }

        const float SnapDuration = 0.3f;

        [SerializeField] ScrollRect.MovementType movementType = ScrollRect.MovementType.Elastic;
        [SerializeField] float scrollSensitivity = 1f;
        public UnityEvent OnBeginDrag = new UnityEvent();
        public UnityEvent OnEndDrag = new UnityEvent();
        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();
        public ItemSelectedEvent OnItemSelected = new ItemSelectedEvent();

        [NonSerialized] int dataCount;
        [NonSerialized] int selectedIndex = -1;
        [NonSerialized] float position, scrollFrom, scrollTo, scrollStart, scrollDuration;
        [NonSerialized] bool scrolling;
        [NonSerialized] Vector2 dragPointerStart;
        [NonSerialized] float dragStartPosition;

        bool Loops => movementType == ScrollRect.MovementType.Unrestricted;

        public void SetDataCount(int dataCount) => this.dataCount = dataCount;

        // Scrolls to the item over the duration (to the nearest copy of it when looping); OnItemSelected when the item is a new one.
        public void ScrollTo(int index, float duration)
        {
            scrolling = true;
            scrollFrom = position;
            scrollTo = Destination(index);
            scrollStart = Time.unscaledTime;
            scrollDuration = duration;
            SelectAt(scrollTo);
        }

        void Update()
        {
            if (!scrolling) return;
            float t = scrollDuration > 0f ? Mathf.Clamp01((Time.unscaledTime - scrollStart) / scrollDuration) : 1f;
            float eased = t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            SetPosition(scrollFrom + (scrollTo - scrollFrom) * eased);
            if (t >= 1f) scrolling = false;
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            scrolling = false;
            dragPointerStart = eventData.position;
            dragStartPosition = position;
            OnBeginDrag.Invoke();
        }

        // A drag the width of the view moves one item per unit of sensitivity, against the finger.
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            var rt = transform as RectTransform;
            float width = rt != null && rt.rect.width > 0f ? rt.rect.width : Screen.width;
            float moved = (dragPointerStart.x - eventData.position.x) / width * scrollSensitivity;
            float p = dragStartPosition + moved;
            if (movementType == ScrollRect.MovementType.Clamped) p = Mathf.Clamp(p, 0f, Mathf.Max(0, dataCount - 1));
            SetPosition(p);
        }

        /// <summary>
        /// The snap after a drag always runs, over the fixed 0.3 seconds of SnapDuration, and the
        /// drag leaves no inertia behind; the plug-in's scroll position controller keeps moving
        /// with inertia and a deceleration rate, and its snapping can be turned off and has its own
        /// duration and velocity threshold.
        /// </summary>
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            OnEndDrag.Invoke();
            int nearest = Mathf.RoundToInt(position);
            if (!Loops) nearest = Mathf.Clamp(nearest, 0, Mathf.Max(0, dataCount - 1));
            scrolling = true;
            scrollFrom = position;
            scrollTo = nearest;
            scrollStart = Time.unscaledTime;
            scrollDuration = SnapDuration;
            SelectAt(nearest);
        }

        void SetPosition(float p)
        {
            position = p;
            OnUpdatePosition.Invoke(position);
        }

        // The item at a position, wrapped into 0..dataCount-1 when looping.
        void SelectAt(float p)
        {
            int index = Mathf.RoundToInt(p);
            if (Loops && dataCount > 0) index = (index % dataCount + dataCount) % dataCount;
            if (index == selectedIndex) return;
            selectedIndex = index;
            OnItemSelected.Invoke(index);
        }

        float Destination(int index)
        {
            if (!Loops) return Mathf.Clamp(index, 0, Mathf.Max(0, dataCount - 1));
            if (dataCount <= 0) return index;
            float diff = LoopPosition(index) - LoopPosition(position);
            if (Mathf.Abs(diff) > dataCount * 0.5f) diff -= Mathf.Sign(diff) * dataCount;
            return position + diff;
        }

        float LoopPosition(float p) => dataCount <= 0 ? p : ((p % dataCount) + dataCount) % dataCount;
    }
}
