/*
 * Makes a UI Button load a scene chosen from the SceneNames enum, or open the full-version panel
 * instead when the scene needs the subscription. SceneIsAvailable decides both the click result
 * and the look set by UpdateLoadSceneButtonUI: a lock image and blockedColor tint when locked,
 * white when open. Optional analytics events go through GAManagerUnderwater with the map code of
 * the MapCounter found in Start.
 */
using DORVEVO.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    [RequireComponent(typeof(Button))]
    public class LoadSceneOnClickUnderwater : MonoBehaviour
    {
        public SceneNames.SceneName sceneName = SceneNames.SceneName.SummerMap;
        public Image lockImage;
        public Color blockedColor = new Color32(180, 180, 180, 255);
        public string openSceneSound = string.Empty;
        public bool useGoBackSound;
        public bool logEvent;
        public string eventName = "click_";
        public MapCounter mapCounter;

        private Button m_button;

        void Start()
        {
            m_button = GetComponent<Button>();
            if (m_button)
            {
                m_button.onClick.AddListener(OnButtonClicked);
            }

            // If GetComponentInParent returns null, the .mapCounter access throws, which routes to
            // a scene-wide search. A found controller whose mapCounter is null leaves it null.
            if (mapCounter == null)
            {
                try
                {
                    mapCounter = GetComponentInParent<MapUIMenuController>().mapCounter;
                }
                catch
                {
                    mapCounter = FindObjectOfType<MapCounter>();
                }
            }

            UpdateLoadSceneButtonUI();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// On first activation OnEnable runs before Start, when m_button is still unset, so only
        /// the images are updated then; Start repeats the update with the button.
        /// </summary>
        private void OnEnable()
        {
            UpdateLoadSceneButtonUI();
        }

        private void OnButtonClicked()
        {
            if (SceneIsAvailable())
            {
                LogAndLoadScene();
            }
            else
            {
                if (logEvent && mapCounter)
                {
                    // Event names are appended to eventName, so the default gives
                    // click__getfullversion.
                    GAManagerUnderwater.LogMapEvent(mapCounter.mapCode, eventName + "_getfullversion");
                }

                ELLEDEX.UIManager.GetFullVersionTools.Open(false, ELLEDEX.UIManager.CanvasTween.fromBottom);
            }
        }

        void LogAndLoadScene()
        {
            string sceneNameString = SceneNames.GetSceneFromEnum(sceneName);
            Debug.Log("Loading Scene: " + sceneNameString);
            // Clicking for the scene already loaded only logs a _samescene event.
            if (!Singleton<ELLEDEX.ScenesManager>.Instance.CurrentSceneName.Equals(sceneNameString))
            {
                Singleton<ELLEDEX.ScenesManager>.Instance.FadeAndLoadSceneAddressable(sceneNameString);

                // The go-back sound takes priority over openSceneSound, which plays only when it
                // is not empty.
                if (useGoBackSound && ELLEDEX.SoundManager.Settings != null)
                {
                    ELLEDEX.SoundManager.Settings.PlayGoBackButtonSound();
                }
                else
                {
                    if(!string.IsNullOrEmpty(openSceneSound))
                        ELLEDEX.SoundManager.PlaySound(openSceneSound);
                }
                if (logEvent && mapCounter)
                {
                    GAManagerUnderwater.LogMapEvent(mapCounter.mapCode, eventName + "_available");
                }
               
            }
            else
            {
                if (logEvent && mapCounter)
                {
                    GAManagerUnderwater.LogMapEvent(mapCounter.mapCode, eventName + "_samescene");
                }
            }
        }

        private void UpdateLoadSceneButtonUI(string productBought = "")
        {

            Image mblock = GetComponent<Image>();
            if (SceneIsAvailable())
            {
                if (lockImage)
                {
                    lockImage.gameObject.SetActive(false);
                }
                if (mblock)
                {
                    mblock.color = ELLEDEX.Constants.Colors.White;
                }
                if (m_button)
                {
                    // ColorBlock is a struct, so it is copied, edited and assigned back; the check
                    // skips the assignment when the tint already matches.
                    if (m_button.colors.normalColor != ELLEDEX.Constants.Colors.White)
                    {
                        ColorBlock colors = m_button.colors;
                        colors.normalColor = ELLEDEX.Constants.Colors.White;
                        m_button.colors = colors;
                    }
                }
            }
            else
            {
                if (lockImage)
                {
                    lockImage.gameObject.SetActive(true);
                }
                if (mblock)
                {
                    mblock.color = blockedColor;
                }
                if (m_button)
                {
                    if (m_button.colors.normalColor != blockedColor)
                    {
                        ColorBlock colors = m_button.colors;
                        colors.normalColor = blockedColor;
                        m_button.colors = colors;
                    }
                }
            }
        }

        private bool SceneIsAvailable()
        {
            string sceneName = SceneNames.GetSceneFromEnum(this.sceneName);
            // Scene names containing Minigame or Map need the subscription, except the two names
            // excluded here; every other scene is always available.
            if ((sceneName.Contains("Minigame") || sceneName.Contains("Map")) &&
                !sceneName.Contains("Underwater_Summer_Map") &&
                !sceneName.Contains("Underwater_Minigame_Connections"))
            {
                return JALRITO.Managers.IAPEvraLioWorld.IsSubscribed;
            }
            return true;
        }
    }
}
