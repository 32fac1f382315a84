// Stand-in for Unity UI Extensions' HorizontalScrollSnap (the package is not on this machine): pages are the ScrollRect content's children; GoToScreen and swipes change the page and raise the page event. Pages are not laid out.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }

        // A swipe at least this long (in pixels) turns the page, as the package's fast swipe.
        const float SwipeThreshold = 100f;

        public int StartingScreen;
        public GameObject[] ChildObjects;
        [SerializeField] SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        [NonSerialized] int currentPage;
        [NonSerialized] bool pointerDown, initialised;

        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get => m_OnSelectionPageChangedEvent; set => m_OnSelectionPageChangedEvent = value; }
        public int CurrentPage => currentPage;
        public bool IsPointerDown => pointerDown;

        Transform Container
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                return scroll != null ? scroll.content : null;
            }
        }

        int PageCount => Container != null ? Container.childCount : ChildObjects?.Length ?? 0;

        void Start()
        {
            if (!initialised) Init();
        }

        // Pages set in ChildObjects are instantiated into an empty content; otherwise the content's children are the pages.
        // The page goes back to StartingScreen.
        public void Init()
        {
            initialised = true;
            Transform container = Container;
            if (container != null)
            {
                if (ChildObjects != null && ChildObjects.Length > 0 && container.childCount == 0)
                    ChildObjects = ChildObjects.Select(page => Instantiate(page, container, false)).ToArray();
                else
                    ReadPages();
            }
            currentPage = Mathf.Clamp(StartingScreen, 0, Math.Max(0, PageCount - 1));
        }

        public void UpdateLayout()
        {
            if (Container != null) ReadPages();
            currentPage = Mathf.Clamp(currentPage, 0, Math.Max(0, PageCount - 1));
        }

        // Moves the object into the content (when there is one) as a new last page.
        public void AddChild(GameObject GO)
        {
            Transform container = Container;
            if (container != null)
            {
                GO.transform.SetParent(container, false);
                ReadPages();
            }
            else ChildObjects = (ChildObjects ?? new GameObject[0]).Append(GO).ToArray();
        }

        // Raises the page event even when the page does not change, as the package does.
        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= PageCount) return;
            currentPage = screenIndex;
            m_OnSelectionPageChangedEvent.Invoke(currentPage);
        }

        void ReadPages()
        {
            Transform container = Container;
            ChildObjects = Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).gameObject).ToArray();
        }

        public void OnPointerDown(PointerEventData eventData) => pointerDown = true;
        public void OnPointerUp(PointerEventData eventData) => pointerDown = false;
        public void OnBeginDrag(PointerEventData eventData) { }

        public void OnEndDrag(PointerEventData eventData)
        {
            float swipe = eventData.position.x - eventData.pressPosition.x;
            if (swipe <= -SwipeThreshold && currentPage + 1 < PageCount) GoToScreen(currentPage + 1);
            else if (swipe >= SwipeThreshold && currentPage > 0) GoToScreen(currentPage - 1);
        }
    }
}
