/*
 * Subscribes to the required Button's click to log a title-screen click tagged "othergames"
 * through GAManagerUnderwater.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    [RequireComponent(typeof(Button))]
    public class GATitleScreenOtherGamesLogCU : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            this.GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }
        private void OnButtonClicked()
        {
            GAManagerUnderwater.LogTitleScreenClick("othergames");
        }
    }
}
