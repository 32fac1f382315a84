/*
 * Forwards clicks on the Button on the same GameObject to the assigned scroll view cell's
 * OnPressedCell, and ignores clicks while no cell is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALRITO
{
    [RequireComponent(typeof(Button))]
    public class GameSelectionIconButton : MonoBehaviour
    {
        public GameSelectionScrollViewCell cell;

        private Button button;
        
        // Start is called before the first frame update
        void Start()
        {
            button = GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(OnButtonClicked);
            }
        }

        void OnButtonClicked()
        {
            if (cell == null)
            {
                return;
            }
            cell.OnPressedCell();
        }
    }
}
