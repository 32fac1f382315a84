/*
 * Registers a click listener in Start that opens the like panel and passes useCalculator through.
 * The click is ignored when no UIManager instance exists. Otherwise eventName is optionally sent
 * to both Firebase and the Roadworks analytics manager, and screenName becomes the current
 * Firebase screen before the panel opens.
 */
namespace CR
{
    using ELLEDEX;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class WriteReviewOnClickCR : MonoBehaviour
    {
        public bool useCalculator = true;
        public bool logEvent = true;
        public string eventName = "click_like_TYPE";
        public string screenName = "mainMenu";

        private void OnButtonClicked()
        {
            if (Singleton<UIManager>.Instance == null)
            {
                return;
            }
            if (this.logEvent)
            {
                FirebaseAnalytics.LogEvent(this.eventName);
                Managers.GaManagerRoadworks.LogGoogleAnalytics(this.eventName, string.Empty, 0);
            }
            FirebaseAnalytics.currentFirebaseScreen = this.screenName;
            UIManager.PopupTools.OpenLikePanel(this.useCalculator, null, null);
        }

        private void Start()
        {
            base.GetComponent<Button>().onClick.AddListener(new UnityAction(this.OnButtonClicked));
        }
    }
}
