/*
 * One icon in the bottom menu row, holding references handed in by the menu and listening to the
 * snapper's page-change event. When the reported page equals its Index, it tweens to full scale,
 * rises to local Y 15, takes the selected shadow colour and asks the scroll view to move to its
 * cell. Every other cell shrinks to 0.8, drops to Y 0 and takes the unselected colour. A click
 * moves both the scroll view and the snapper to this cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using MM.Constants;

namespace JALRITO
{
    public class GameSelectionBottomMenuCell : MonoBehaviour
    {
        public int                      Index;
        public Button                   SelectButton; 
        public Image                    IconImage;
        
        private GameSelectionScrollView scrollView;
        private HorizontalScrollSnap    scrollSnapper;
        private GameSelectionBottomMenu gameSelectionBottomMenu;
        
        [SerializeField] private RectTransform          tweenRectTransform;
        [SerializeField] private Image                  shadowImage;
        
        [SerializeField] private Color32                selectedColor                           = Color.white;
        [SerializeField] private Color32                notSelectedColor                        = Color.white;

        private void Start()
        {
            if (tweenRectTransform==null)
            {
                // Falls back to the first child as the part that scales and moves.
                tweenRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
            }
            
            // Sets the starting pose without tweens, matching page 0 as selected: index 0 sits
            // raised at Y 15 and every other cell starts at 0.8 scale.
            if (Index!=0)
            {
                tweenRectTransform.localScale = Vectors.One * 0.8f;
            }
            else
            {
                tweenRectTransform.transform.localPosition = new Vector3(tweenRectTransform.transform.localPosition.x, 15, tweenRectTransform.transform.localPosition.z);
            }
            
            SelectButton.onClick.AddListener(OnButtonClicked);
        }
        
        public void AssignScrollSnapper(HorizontalScrollSnap scrollSnapper)
        {
            this.scrollSnapper = scrollSnapper;
            if (scrollSnapper)
            {
                // Every cell subscribes, so each page change reaches all cells, and the cell whose
                // Index matches becomes the selected one.
                scrollSnapper.OnSelectionPageChangedEvent.AddListener(OnPageChanged);
            }
        }

        public void AssignScrollViewer(GameSelectionScrollView scrollView)
        {
            this.scrollView = scrollView;
        }

        public void AssignBottomMenu(GameSelectionBottomMenu gameSelectionBottomMenu)
        {
            this.gameSelectionBottomMenu = gameSelectionBottomMenu;
        }

        private void OnPageChanged(int index)
        {
            if (index == Index)
            {
                if (tweenRectTransform != null)
                {
                    // Both tweens use the same 0.2 second duration and ease, so scale and height
                    // move together.
                    tweenRectTransform.DOScale(Vectors.One, 0.2f).SetEase(Ease.InOutSine);
                    tweenRectTransform.DOLocalMoveY(15, 0.2f).SetEase(Ease.InOutSine);
                }
                if (shadowImage)
                {
                    shadowImage.DOColor(selectedColor, 0.2f).SetEase(Ease.InOutSine);
                }
                scrollView.BottomMenuControllerMoveToCell(Index);
            }
            else
            {
                if (tweenRectTransform != null)
                {
                    tweenRectTransform.DOScale(Vectors.One * 0.8f, 0.2f).SetEase(Ease.InOutSine);
                    tweenRectTransform.DOLocalMoveY(0, 0.2f).SetEase(Ease.InOutSine);
                }
                if (shadowImage)
                {
                    shadowImage.DOColor(notSelectedColor, 0.2f).SetEase(Ease.InOutSine);
                }
            }
        }

        void OnButtonClicked()
        {
            // The scroll view is moved directly; if the snapper then reports the page change,
            // OnPageChanged calls BottomMenuControllerMoveToCell again with the same index.
            scrollView.BottomMenuControllerMoveToCell(Index);
            scrollSnapper.GoToScreen(Index);
        }
    }
}
