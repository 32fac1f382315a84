/*
 * Planet carousel built on FancyScrollView that keeps the selected game in step with the bottom
 * icon menu. Start installs a context whose cell-press callback is OnPressedPlanetCell. Init,
 * guarded to run once, hooks the ScrollPositionController's drag, position and item-selected
 * events plus the arrow buttons. Presses, arrows and bottom-menu cells store the selection in
 * context.SelectedIndex and the static CellIndex, scroll the controller unless a drag is underway,
 * and push the index to the bottom menu. selectedFromDrag and m_lastCellIndex keep GoToPlanetCell
 * from pushing an index back to the menu when the change started elsewhere or repeats.
 */
using System;
using System.Collections.Generic;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


namespace JALRITO
{
    public class GameSelectionScrollView : FancyScrollView<GameSelectionCellDto, GameSelectionScrollViewContext>
    {
        [SerializeField] private ScrollPositionController scrollPositionController = default;
        
        public Button leftArrow = null;
        public Button rightArrow = null;

        public         GameSelectionBottomMenu bottomMenu = default;
        /// <summary>
        /// Static, so it holds the last selection for all instances and can be read without a
        /// reference to the view.
        /// </summary>
        public static int                      CellIndex  = 0;
        
        [Header("Read Only")]
        public         bool isDraggingPlanets = false;
        private bool m_initialized;
        public int dataCount = 0;
        private         int               m_lastCellIndex    = -1;
        private         int               m_currentPositionIndex = -1;
        private         int               m_lastPositionIndex = -1;
        public          bool               selectedFromDrag  = true;

        void Start()
        {
            SetContext(new GameSelectionScrollViewContext {OnPressedCell = OnPressedPlanetCell});
        }

        public void Init()
        {
            if (!m_initialized)
            {
                scrollPositionController.OnBeginDrag.AddListener(SetIsDraggingTrue);
                scrollPositionController.OnEndDrag.AddListener(SetIsDraggingFalse);
                scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);

                // Registered after UpdatePosition, so it runs second on each position update.
                scrollPositionController.OnUpdatePosition.AddListener(UpdateBottomMenusWhileDraggingPlanets);

                scrollPositionController.OnItemSelected.AddListener(GoToPlanetCell);

                if (GameSelectionUICanvasJALRITO.Instance)
                {
                   bottomMenu = GameSelectionUICanvasJALRITO.Instance.BottomMenu;
                }
                if (leftArrow) leftArrow.onClick.AddListener(GoToPreviousElement);
                if (rightArrow) rightArrow.onClick.AddListener(GoToNextElement);
                m_initialized = true;
            }
        }

        private void UpdateBottomMenusWhileDraggingPlanets(float t)
        {
            if (isDraggingPlanets)
            {
                // Example with dataCount 5: t 7.2 rounds to 7 and maps to 7 % 5 = 2. For t -1.2,
                // which rounds to -1, C# % keeps the sign, so -1 % 5 = -1 and the result is 5 +
                // (-1) = 4. For t -5 the result is 5 + 0 = 5, which the check below wraps to 0.
                m_currentPositionIndex = Mathf.RoundToInt(t);
                // Only reaching a new whole position triggers a selection, so movement within one
                // cell sends nothing.
                if (m_currentPositionIndex != m_lastPositionIndex)
                {
                    int index;
                    if (t >= -0.5f)
                    {
                        index = m_currentPositionIndex % dataCount;
                    }
                    else
                    { 
                        index = Mathf.Abs(dataCount + (m_currentPositionIndex % dataCount));
                    }

                    if (index == dataCount) index = 0;
                    
                    GoToPlanetCell(index);

                    m_lastPositionIndex = m_currentPositionIndex;
                }
                
                
            }
        }

        public void UpdateData(List<GameSelectionCellDto> data)
        {
            cellData = data;
            // The controller count is set before UpdateContents; dataCount, used by the drag
            // mapping, is updated after.
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();

            dataCount = data.Count;
        }
        
        public void UpdateBottomMenuPosition(int index)
        {
            if (bottomMenu == null && GameSelectionUICanvasJALRITO.Instance)
            {
                bottomMenu = GameSelectionUICanvasJALRITO.Instance.BottomMenu;
            }
            if (bottomMenu)
            {
                bottomMenu.GoToScreen(index);
            }
        }

        public void BottomMenuControllerMoveToCell(int index)
        {
            // While a drag is in progress the scroll is left to the drag, and only the selection
            // is stored.
            if (!isDraggingPlanets) scrollPositionController.ScrollTo(index, 0.4f);
            
            UpdateContents();
            context.SelectedIndex = index;
        }

        void OnPressedPlanetCell(GameSelectionScrollViewCell cell)
        {
            // Clearing the flag makes the next GoToPlanetCell skip the bottom-menu update, which
            // this method already does itself.
            selectedFromDrag = false;
            if (!isDraggingPlanets) scrollPositionController.ScrollTo(cell.DataIndex, 0.4f);
            UpdateBottomMenuPosition(cell.DataIndex);
            context.SelectedIndex = cell.DataIndex;
            CellIndex = cell.DataIndex;

            UpdateContents();
        }
        
        public void GoToPlanetCell(int cellIndex)
        {
            context.SelectedIndex = cellIndex;
            CellIndex = cellIndex;
            
            // Example: a drag selecting 3 twice pushes 3 to the bottom menu only once; after an
            // arrow press, the next call only stores the index, and then the flag returns to true.
            if (selectedFromDrag && m_lastCellIndex != cellIndex)
            {
                UpdateBottomMenuPosition(cellIndex);
            }
            m_lastCellIndex = cellIndex;
            selectedFromDrag = true;
            UpdateContents();

        }

        public void GoToNextElement()
        {
            selectedFromDrag = false;
            int selectorValue = context.SelectedIndex + 1;
            // With 5 cells and selection 4, looping moves to 0 while non-looping clamps to 4;
            // GoToPreviousElement mirrors this, sending -1 to 4 or clamping it to 0.
            if (loop && selectorValue > cellData.Count - 1)
            {
                selectorValue = 0;
            }
            else
            {
                selectorValue = Mathf.Clamp(selectorValue, 0, cellData.Count - 1);
            }

            if (!isDraggingPlanets) scrollPositionController.ScrollTo(selectorValue, 0.4f);
            CellIndex = selectorValue;
            context.SelectedIndex = selectorValue;
            
            UpdateBottomMenuPosition(selectorValue);
        }

        public void GoToPreviousElement()
        {
            selectedFromDrag = false;
            int selectorValue = context.SelectedIndex - 1;
            if (loop && selectorValue < 0)
            {
                selectorValue = cellData.Count - 1;
            }
            else
            {
                selectorValue = Mathf.Clamp(selectorValue, 0, cellData.Count - 1);
            }

            if (!isDraggingPlanets) scrollPositionController.ScrollTo(selectorValue, 0.4f);
            CellIndex = selectorValue;
            context.SelectedIndex = selectorValue;
            
            UpdateBottomMenuPosition(selectorValue);
        }

        private void SetIsDraggingTrue()
        {
            isDraggingPlanets = true;
        }

        private void SetIsDraggingFalse()
        {
            isDraggingPlanets = false;
        }
    }
}
