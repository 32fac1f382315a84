/*
 * Wires a button so that clicking it fades out and loads the game selection scene through the
 * addressable loader of ScenesManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALRITO
{
    public class LoadGameSelection : MonoBehaviour
    {
        public Button PlayButton;

        private void Start()
        {
            PlayButton.onClick.AddListener(LoadGameSelectionScene);
        }

        private void LoadGameSelectionScene()
        {
            Singleton<ELLEDEX.ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
        }
    }
}
