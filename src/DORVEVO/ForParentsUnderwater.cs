/*
 * Extends ForParentsBase with a handler that calls CloseAfterTime(0.5f), sets the current screen
 * to get_full_version_screen and opens GetFullVersionTools tweened from the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    public class ForParentsUnderwater : ForParentsBase
    {
        public Button[] getFullVersionButtons;

        public void OpenGetFullVersionCanvas()
        {
            CloseAfterTime(0.5f);

            ELLEDEX.GAManager.SetCurrentScreen(ELLEDEX.ScreenType.get_full_version_screen);
            ELLEDEX.UIManager.GetFullVersionTools.Open(false, ELLEDEX.UIManager.CanvasTween.fromBottom);
        }
    }
}
