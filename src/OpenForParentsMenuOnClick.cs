/*
 * Makes its Button open the parents menu, sliding in from the bottom, each time it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;

//--------------------------------------------------------------
/// <summary>
/// Open for parents menu on click
/// </summary>
[RequireComponent(typeof(Button))]
public class OpenForParentsMenuOnClick : MonoBehaviour {
    #region Methods
    //------------------------------------------------------
    // Start()
    //------------------------------------------------------  
    private void Start() {
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
    }
    //------------------------------------------------------
    // OnButtonClicked()
    //------------------------------------------------------
    private void OnButtonClicked() {
        // There is no null check here, so the parents panel must already be registered with the UI
        // manager when the button is clicked.
        UIManager.ForParentsTools.Open(true, UIManager.CanvasTween.fromBottom);
    }
    #endregion
}
