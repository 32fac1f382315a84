/*
 * Extends ForParentsBase so every button in getFullVersionButtons opens the full-version tools
 * canvas from the bottom and logs that screen. CloseAfterTime is also called with half a second.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ForParentsWithGetFullVersion : ForParentsBase
{
    public Button[] getFullVersionButtons;

    protected override void OnStart(){
        for (int i = 0; i < getFullVersionButtons.Length; i++)
        {
            getFullVersionButtons[i].onClick.AddListener(OpenGetFullVersionCanvas);
        }
        
    }

    private void OnDestroy()
    {
    }

  

    public void OpenGetFullVersionCanvas()
    {
        CloseAfterTime(0.5f);
        GAManager.SetCurrentScreen(ScreenType.get_full_version_screen);
        UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
    }
}
