/*
 * Keeps a panel hidden until the icon button is clicked, then shows the panel and hides the object
 * carrying this component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    public class DisplayOtherGames : MonoBehaviour
    {
        public GameObject OtherGamePanel;
        public Button IconButton;
        // Start is called before the first frame update
        void Start()
        {
            // The panel starts hidden whatever its saved scene state.
            OtherGamePanel.SetActive(false);
            IconButton.onClick.AddListener(() => DisplayGames());
        }

        private void DisplayGames()
        {
            Debug.Log("click");
            OtherGamePanel.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }
}
