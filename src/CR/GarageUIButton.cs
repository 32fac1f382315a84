/*
 * Controls a UI button that leaves the current road level and returns to the second menu. At Start
 * it records the button's x position and shows the button in only one kind of map: city buttons
 * appear on minigame maps, the others on normal maps. A click that comes during a scene fade is
 * ignored. Otherwise a click plays a sound, locks the button and resets the save parameters. It
 * then logs the level and mode as Finished or Return, depending on whether an ending animation is
 * running, and fades into the second menu scene. HideButton and ShowButton slide the button along
 * x between -200 and the position recorded at Start, so Start must run before ShowButton can
 * restore the right spot.
 */
using ELLEDEX;
using CR.Managers;
using UnityEngine;
using UnityEngine.UI;


namespace CR
{
    [RequireComponent(typeof(Button))]
    public class GarageUIButton : MonoBehaviour
    {
        [SerializeField]
        private EndGameAnimationController endingController;
        public bool isCityButton;

        private Button button;

        public float startAnchoredXPos = -45f;
        public string sound = "SFX/UI/UI_Return_02";

        // Start is called before the first frame update
        void Start()
        {
            button = GetComponent<Button>();

            RectTransform btn = GetComponent<RectTransform>();
            // Replaces the -45 inspector default with the real starting x, which is the position
            // ShowButton slides back to.
            startAnchoredXPos = btn.anchoredPosition.x;

            button.onClick.AddListener(ButtonClicked);

            // If the singleton instance is not set yet, the scene is searched for a DataRoadworks
            // so the visibility checks below still have data to read.
            DataRoadworks data = Singleton<DataRoadworks>.Instance == null ? FindObjectOfType<DataRoadworks>() : Singleton<DataRoadworks>.Instance;
            // Image and button both start disabled, and at most one of the two checks below
            // enables them again. For example, a city button on a normal map stays invisible and
            // cannot be clicked.
            GetComponent<Image>().enabled = false;
            GetComponent<Button>().enabled = false;
            if (isCityButton && data.isMinigameMap == true)
            {
                GetComponent<Image>().enabled = true;
                GetComponent<Button>().enabled = true;
            }

            if (!isCityButton && data.isMinigameMap == false)
            {
                GetComponent<Image>().enabled = true;
                GetComponent<Button>().enabled = true;
            }
        }

        private void ButtonClicked()
        {
            // A click while a fade is running is dropped, so a second scene load is never started
            // on top of the current one.
            if (ScenesManager.Instance.IsFading)
                return;

            // Play sound
            if (!string.IsNullOrEmpty(sound))
                SoundManager.PlaySound(sound, false);

            // Disable button
            button.interactable = false;

            // The save parameters are reset before the analytics events are sent and before the
            // scene load begins.
            DataRoadworks.RestartSaveParams();
            FirebaseAnalytics.currentFirebaseScreen = "secondMenu";

            // The ending controller is fetched from MapGenerator2 only when none was assigned, a
            // map is loaded (mapID is not -1) and the map is not a minigame. In other cases it can
            // stay null, and the click is then logged as a Return.
            if (endingController == null && Singleton<DataRoadworks>.Instance.mapID != -1 && !Singleton<DataRoadworks>.Instance.isMinigameMap)
            {
                endingController = FindObjectOfType<MapGenerator2>().endingController;
            }

            // While the ending animation is playing, the level and mode end as Finished. Any other
            // click ends them as Return. Both branches set the menu screen first.
            if (endingController != null && endingController.isInEnding)
            {
                GaManagerRoadworks.SetCurrentScreen("menu", ScreenTypeRoadworks.Menu);
                GaManagerRoadworks.EndRoadLevel(LogEventCallback.Finished, true);
                GaManagerRoadworks.EndRoadMode(LogEventCallback.Finished, true);
            }
            else
            {
                GaManagerRoadworks.SetCurrentScreen("menu", ScreenTypeRoadworks.Menu);
                GaManagerRoadworks.EndRoadLevel(LogEventCallback.Return, true);
                GaManagerRoadworks.EndRoadMode(LogEventCallback.Return, true);
            }


            ScenesManager.Instance.FadeAndLoadSceneAddressable("JALRITO_Roadworks_SecondMenu");
        }

        public void HideButton()
        {
            button.interactable = false;

            RectTransform btn = GetComponent<RectTransform>();

            // Tweens only the x value, from where the button is now to -200, over one second. Each
            // value is written into a copy of anchoredPosition and assigned back, because Vector2
            // is a struct. The y value stays as it is.
            Tween.Launch(LeanTween.value(gameObject, btn.anchoredPosition.x, -200f, 1f).setEaseInOutSine().setOnUpdate((float val) =>
            {
                Vector2 pos = btn.anchoredPosition;
                pos.x = val;
                btn.anchoredPosition = pos;
            }), null);
        }

        public void ShowButton()
        {
            RectTransform btn = GetComponent<RectTransform>();

            // Slides the button from its current x back to the x recorded in Start, using the same
            // one-second sine easing as HideButton.
            Tween.Launch(LeanTween.value(gameObject, btn.anchoredPosition.x, startAnchoredXPos, 1f).setEaseInOutSine().setOnUpdate((float val) =>
            {
                Vector2 pos = btn.anchoredPosition;
                pos.x = val;
                btn.anchoredPosition = pos;
            }), null);

            // The button becomes interactable at once, before the slide-in has finished.
            button.interactable = true;
        }

        private void OnDestroy()
        {
            if (button != null) button.onClick.RemoveAllListeners();
        }
    }
}
