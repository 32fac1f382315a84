/*
 * A menu button stores a letter or number choice and starts the game scene. Start shows the code
 * on a label and wires the button's click. The click writes the letter flag and the code into
 * GameManagerAppABC, then asks the scenes manager to fade into "FENROREX_Game".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FENROREX
{
    public class ABCSelectSymbolAndLoadGame : MonoBehaviour
    {
        public bool isLetter = true;
        public Button button;
        public string letterOrNumberCode = "A";
        public TextMeshProUGUI text;

        void Start() {
            // A label must be assigned or present among the children, because the next line writes
            // to it unconditionally.
            if (text == null) {
                text = GetComponentInChildren<TextMeshProUGUI>();
            }
            text.text = letterOrNumberCode;

            // The button is looked up on this object first, then among its children; if neither
            // has one, the error is logged and clicks do nothing.
            if (button == null) {
                button = GetComponent<Button>();
            }
            if(button == null) {
                button = GetComponentInChildren<Button>();
            }
            if (button) {
                button.onClick.AddListener(SetSymbolAndLoadGame);
            }
            else {
                Debug.LogError("missing button", gameObject);
            }
        }

        void SetSymbolAndLoadGame() {
            // The choice is stored before the load is requested, so the game scene can read it
            // from the manager.
            Singleton<GameManagerAppABC>.Instance.IsLetter = isLetter;
            Singleton<GameManagerAppABC>.Instance.SelectedLetterOrNumber = letterOrNumberCode;
            Debug.Log("setting code to: " + letterOrNumberCode);
            Singleton<ELLEDEX.ScenesManager>.Instance.FadeAndLoadSceneAddressable("FENROREX_Game");
        }
    }
}
