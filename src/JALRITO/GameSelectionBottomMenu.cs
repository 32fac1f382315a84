/*
 * Builds and drives the row of game icons under the game selection scroll view.
 * AddIconButtonsFromCellInfo creates one cell per entry and gives it its list position as Index.
 * It wires each cell to the shared HorizontalScrollSnap, the scroll view and this menu, and
 * registers it as a snapper page. GoToScreen then moves that snapper to a page, and the cells
 * react to the change. Start falls back to a parent snapper when none is assigned, and hides the
 * back and play buttons.
 */
using System.Collections.Generic;
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace JALRITO
{
    public class GameSelectionBottomMenu : MonoBehaviour
    {
        public RectTransform rectTransform;
        public GameSelectionBottomMenuCell cellPrefab;
        public HorizontalScrollSnap scrollSnapper;
        public Transform iconsParent;

        public List<GameSelectionBottomMenuCell> iconButtons = new List<GameSelectionBottomMenuCell>();

        public Button openBottomMenuButton;
        public Button goBackButton;
        public Button playButton;

        public UnityAction<bool, float> OnBottomMenuChangedState;

        [SerializeField] private float menuOpenTweenTime                = 0.4f;
        [SerializeField] private float openedBottomMenuPosition         = 265;
        [SerializeField] private float closedBottomMenuPosition         = -25;
        [SerializeField] private float scaleBottomGroupOpened           = 1.5f;
        private                  float scaleBottomGroupClosed           = 1f;
        [SerializeField] private float positionUpBottomGroupOpened      = 50;
        private                  float positionUpBottomGroupClosed      = 50;
        
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Drops any entries serialized with the prefab, so the list only holds cells built by
            // AddIconButtonsFromCellInfo.
            iconButtons.Clear();
        }

        private void Start()
        {
            if (scrollSnapper==null)
            {
                scrollSnapper = GetComponentInParent<HorizontalScrollSnap>();
            }
            
            if (goBackButton)
            {
                goBackButton.gameObject.SetActive(false);
            }

            if (playButton)
            {
                playButton.gameObject.SetActive(false);
            }

            NotImplementedLogs.Log("use DOTween");
        }

        public void GoToScreen(int index)
        {
            // Without a snapper the call does nothing.
            if (scrollSnapper)
            {
                scrollSnapper.GoToScreen(index);
            }
        }

        public void AddIconButtonsFromCellInfo(List<GameSelectionCellDto> cellData, GameSelectionScrollView scrollView)
        {
            int amountOfApps = cellData.Count;
            GameSelectionBottomMenuCell cellObject = null;
            for (int i = 0; i < amountOfApps; i++)
            {
                cellObject = Instantiate(cellPrefab);
                // The index doubles as the snapper page number, because each cell compares it with
                // the page the snapper reports; entry i must therefore be the i-th child added
                // below.
                cellObject.Index = i;
                cellObject.AssignScrollSnapper(scrollSnapper);
                cellObject.AssignScrollViewer(scrollView);
                cellObject.AssignBottomMenu(this);
                if (cellObject.IconImage)
                {
                    cellObject.IconImage.sprite = cellData[i].IconGameSprite;
                }
                cellObject.transform.SetParent(iconsParent.transform);
                // SetParent keeps the world transform by default, which can change the local
                // scale, so it is reset to one.
                cellObject.transform.localScale = Vectors.One;
                scrollSnapper.AddChild(cellObject.gameObject);
                cellObject.gameObject.SetActive(true);
                iconButtons.Add(cellObject);
            }
            // The layout is refreshed once, after all pages are added, rather than once per cell.
            scrollSnapper.UpdateLayout();
        }
    }
}
