/*
 * Binds the top canvas buttons in Start: the parents button to OpenWithCalculatorCheck, and the
 * like button to OpenRateUsPanel, which opens the like panel without the calculator. An unassigned
 * button is skipped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ELLEDEX;

public class TopCanvasController : MonoBehaviour
{
    public Button parentsButton;
    public Button likeButton;

    void Start()
    {
        // Start listeners of buttons
        if(parentsButton)
        {
            parentsButton.onClick.AddListener(ELLEDEX.UIManager.ForParentsTools.OpenWithCalculatorCheck);
        }

        if(likeButton)
        {
            likeButton.onClick.AddListener(UIManager.PopupTools.OpenRateUsPanel);
        }
    }
}
