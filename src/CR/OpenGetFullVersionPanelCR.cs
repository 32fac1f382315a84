/*
 * Makes its Button open the full-version panel, sliding in from the bottom when clicked.
 * useCalculator is passed to the panel's Open.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;

namespace CR {
    //--------------------------------------------------------------
    /// <summary>
    /// Open get full version panel CR
    /// </summary>   
    [RequireComponent(typeof(Button))]
    public class OpenGetFullVersionPanelCR : MonoBehaviour {
        #region Public variables
        public bool useCalculator = true;
        #endregion

        #region Methods
        private void Start() {
            GetComponent<Button>().onClick.AddListener(OpenGetFullVersion);
        }

        //------------------------------------------------------
        // OpenGetFullVersion()
        //------------------------------------------------------
        private void OpenGetFullVersion() {
            // Nothing happens if no full-version panel is registered with the UI manager.
            if (UIManager.GetFullVersionTools != null) {
                UIManager.GetFullVersionTools.Open(useCalculator, UIManager.CanvasTween.fromBottom);
            }
        }
        #endregion
    }
}
