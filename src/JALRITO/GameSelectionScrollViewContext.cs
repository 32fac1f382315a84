/*
 * Selection state shared by cells: the selected index and a press callback.
 */
using System;
using UnityEngine;

namespace JALRITO
{
    public class GameSelectionScrollViewContext
    {
        public Action<GameSelectionScrollViewCell> OnPressedCell;
        public int SelectedIndex;
    }
}
