/*
 * Builds and runs a customization shop screen where the player picks one costume and one detail
 * from two scrolling lists. Start waits for the PlayerCustomizationData instance, loads its saved
 * data, spawns one PaintshopUICustomizationElement per entry into each scroll list, and then
 * scrolls each list to a just-bought or current entry. The spawned elements write the chosen entry
 * back into currentCostume or currentDetail and call UpdateSelectedUI and
 * AllowChangeCostumeDependingOnSelectedElements to refresh the screen. Confirming saves the data
 * and logs analytics, going back restores the saved look, and both then load the last map scene.
 * OnDestroy hands a just-bought entry's sprite back to the data instance.
 */
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DORVEVO
{
    /// <summary>
    /// Each PaintshopUICustomizationElement instantiated here gets this controller from
    /// InitializeUI and calls back into its public members when clicked.
    /// </summary>
    public class PaintshopController : MonoBehaviour
	{
		[Header("Main References")]
		public Button confirmButton        = null;
        public Button goBackButton         = null;
        public ParticleSystem productBoughtParticles;
        public ParticleSystem productSelectedParticles;
        public Sprite selectedSprite;
        public Sprite notSelectedSprite;

        [Header("Sounds")]
        public string productBoughtSound;
        public string notEnoughMoneySound;

        /// <summary>
        /// Not assigned anywhere in this class, so it keeps whatever the Inspector sets.
        /// </summary>
        [SerializeField]
        private PlayerCustomizationElement m_playerCustomizationToBuy = null;
        [SerializeField]
        private PaintshopUICustomizationElement m_selectedUIToBuy    = null;

        [Header("Costumes")]
        public UIScrollLooper costumesUIScrollLooper    = null;
        public PaintshopUICustomizationElement costumesUIPrefab = null;
        public PlayerCustomizationElement[] customizationCostumes;
        
        [Header("Details")]
        public UIScrollLooper detailsUIScrollLooper     = null;
        public PaintshopUICustomizationElement detailsUIPrefab = null;
        public PlayerCustomizationElement[] customizationDetails;
        public PlayerCustomizationElement currentCostume      = null;
        public PlayerCustomizationElement currentDetail       = null;

        [Header("Editing Tools")]
        public bool editorAllowFreeBought = true;
        public string dontBuySound         = "Paintshop/sfx_customization_no";
        public string confirmSound         = "Paintshop/sfx_customization_confirm";

        /// <summary>
        /// Holds the spawned entries of both lists in build order, costumes first, and is the set
        /// UpdateSelectedUI walks.
        /// </summary>
        [Header("Read Only")]
        [SerializeField]
        private List<PaintshopUICustomizationElement> m_uiElements = new List<PaintshopUICustomizationElement>();

        /// <summary>
        /// Runs as a coroutine so it can wait for the data instance, one frame, the scene fade and
        /// the first scroll before moving on.
        /// </summary>
        IEnumerator Start()
        {
            // Destroy all previous UI Elements in scroll UI
            for (int i = 0; i < costumesUIScrollLooper.scrollRect.content.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed during
                // the loop and every old child is removed.
                Destroy(costumesUIScrollLooper.scrollRect.content.GetChild(i).gameObject);
            }
            for (int i = 0; i < detailsUIScrollLooper.scrollRect.content.childCount; i++)
            {
                Destroy(detailsUIScrollLooper.scrollRect.content.GetChild(i).gameObject);
            }

            // Bind buttons functionality
            if (confirmButton != null)
			{
                confirmButton.onClick.AddListener(OnConfirmButtonClicked);
			}
            if (goBackButton != null)
            {
                goBackButton.onClick.AddListener(OnGoBackButtonClicked);
            }
            // InitPaintshopReferences dereferences the data instance, so nothing past this loop
            // may run before it exists.
            while (ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                yield return null;
            }

            // Get data from PlayerCustomizationData and PlayerController
            InitPaintshopReferences();

            // Both lists append to m_uiElements, so UpdateSelectedUI below covers costumes and
            // details in one pass.
            InitializeScrollElements(customizationCostumes, costumesUIScrollLooper, costumesUIPrefab);
            InitializeScrollElements(customizationDetails, detailsUIScrollLooper, detailsUIPrefab);

            yield return null;

            // Needs currentCostume and currentDetail from InitPaintshopReferences, otherwise it
            // would dereference null.
            AllowChangeCostumeDependingOnSelectedElements();
            UpdateSelectedUI();

            // Face the player forward and disable touch and drag movement
            StartCoroutine(InitPlayerParams());

            // Holds the scrolling back until the scene fade has finished.
            while (Singleton<ScenesManager>.Instance.IsFading)
            {
                yield return null;
            }

            // Of all the costumes bought, show the last one in UI and scroll to it
            int justBoughtIndex = -1;
            int currentIndex = -1;
            // Keeps the highest index flagged both bought and justBought. For example, with
            // entries 1 and 3 flagged and the current costume at 5, the list scrolls to 3; with
            // none flagged, it scrolls to 5.
            for (int i = 0; i < customizationCostumes.Length; i++)
            {
                if (customizationCostumes[i].bought && customizationCostumes[i].justBought)
                {
                    justBoughtIndex = i;
                }
                // Compared by name because each UI element holds its own customization object
                // filled by CopyFrom, so a reference check against the array could fail.
                if (customizationCostumes[i].name.Equals(currentCostume.name))
                {
                    currentIndex = i;
                }
            }
            // Not found in bought list, we show and scroll to the current one
            if (justBoughtIndex == -1 && currentIndex > -1)
            {
                justBoughtIndex = currentIndex;
            }
            // If no entry matches either test, both indices stay -1 and the list is left where it
            // is.
            if (justBoughtIndex > -1)
            {
                costumesUIScrollLooper.SmoothScrollToElement(justBoughtIndex, 1, true, 0.003f);
                // Gives the costume scroll time to run before the detail list starts moving.
                yield return new WaitForSeconds(0.5f);
            }

            // The detail list reuses the same two indices, so they are reset to -1 first.
            justBoughtIndex = -1;
            currentIndex = -1;
            for (int i = 0; i < customizationDetails.Length; i++)
            {
                if (customizationDetails[i].bought && customizationDetails[i].justBought)
                {
                    justBoughtIndex = i;
                }
                if (customizationDetails[i].name.Equals(currentDetail.name))
                {
                    currentIndex = i;
                }
            }
            // Not found in bought list, we show and scroll to the current one
            if (justBoughtIndex == -1 && currentIndex > -1)
            {
                justBoughtIndex = currentIndex;
            }
            if (justBoughtIndex > -1)
            {
                detailsUIScrollLooper.SmoothScrollToElement(justBoughtIndex, 1, false, 0.1f);
            }
        }

        /// <summary>
        /// Skipped when the data instance was never created, since there would be nowhere to store
        /// the sprite.
        /// </summary>
        void OnDestroy()
        {
            if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null)
            {
                Sprite lastProductBoughtSprite = null;
                
                // Takes the first justBought costume that has a sprite. Details are only searched
                // when no costume qualifies.
                for (int i = 0; i < customizationCostumes.Length; i++)
                {
                    if (customizationCostumes[i].justBought && customizationCostumes[i].uiImageSprite != null)
                    {
                        lastProductBoughtSprite = customizationCostumes[i].uiImageSprite;
                        break;
                    }
                }
                if (lastProductBoughtSprite == null)
                {
                    for (int i = 0; i < customizationDetails.Length; i++)
                    {
                        if (customizationDetails[i].justBought && customizationDetails[i].uiImageSprite)
                        {
                            lastProductBoughtSprite = customizationDetails[i].uiImageSprite;
                            break;
                        }
                    }
                }
                // May store null when nothing flagged justBought had a sprite.
                ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LastProductUnlockedSprite = lastProductBoughtSprite;
            }
        }

        /// <summary>
        /// Waits until PlayerController.Transform exists, because the player may appear after this
        /// screen starts.
        /// </summary>
        IEnumerator InitPlayerParams()
        {
            while (PlayerController.Transform == null)
            {
                yield return null;
            }
            // Turns the player to angle 0 and switches off touch and drag movement while the shop
            // is open.
            PlayerController.Movement.LookAtAngle(0);
            PlayerController.Movement.AllowTouchMovement = false;
            PlayerController.Movement.AllowDragMode = false;
            PlayerController.Animation.HideEnteredActiveAnimationZone();
        }

        /// <summary>
        /// Get data from PlayerCustomizationData and PlayerController
        /// </summary>
        private void InitPaintshopReferences()
        {
            // Assigning costumes data to UI elements
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
            // The arrays are assigned, not copied, so these fields refer to the data instance's
            // own arrays.
            customizationCostumes = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes;
            
            customizationDetails = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationDetails;

            // The starting selection comes from the player's customization, not from the data
            // instance.
            currentCostume = PlayerController.Customization.currentCostume;
            currentDetail  = PlayerController.Customization.currentDetail;

            ConsoleProDebug.LogToFilter("Start Costume Paintshop: " + currentCostume.name, "Debug");
            ConsoleProDebug.LogToFilter("Start Costume Paintshop: " + currentDetail.name, "Debug");
        }

        /// <summary>
        /// Gives the entry matching currentCostume or currentDetail by name the selected sprite,
        /// and all others the not-selected sprite.
        /// </summary>
        public void UpdateSelectedUI()
        {
            Button uiElementButton = null;
            for (int i = 0; i < m_uiElements.Count; i++)
            {
                uiElementButton = m_uiElements[i].GetComponent<Button>();
                // isCostume decides whether an entry is tested against the current costume or the
                // current detail, so one costume and one detail can be marked at once.
                if ((m_uiElements[i].customization.isCostume && m_uiElements[i].customization.name.Equals(currentCostume.name)) ||
                    (!m_uiElements[i].customization.isCostume && m_uiElements[i].customization.name.Equals(currentDetail.name)))
                {
                    m_uiElements[i].buttonImage.sprite = selectedSprite;
                    // Entries whose name contains "default" also get their image tint changed:
                    // dimmed while selected and restored to white otherwise.
                    if (m_uiElements[i].customization.name.Contains("default"))
                    {
                        // Multiplying a Unity Color by 0.3 scales all four channels, so alpha
                        // drops to 0.3 as well.
                        m_uiElements[i].imageRenderer.color = ELLEDEX.Constants.Colors.White * 0.3f;
                    }
                    if (uiElementButton)
                    {
                        // SpriteState is a struct, so it is changed on a copy and then assigned
                        // back. Setting the disabled and highlighted sprites keeps the selection
                        // look when the button is hovered or disabled.
                        SpriteState state = uiElementButton.spriteState;
                        state.disabledSprite = selectedSprite;
                        state.highlightedSprite = selectedSprite;
                        uiElementButton.spriteState = state;
                    }
                }
                else
                {
                    m_uiElements[i].buttonImage.sprite = notSelectedSprite;
                    if (m_uiElements[i].customization.name.Contains("default"))
                    {
                        m_uiElements[i].imageRenderer.color = ELLEDEX.Constants.Colors.White;
                    }
                    if (uiElementButton)
                    {
                        SpriteState state = uiElementButton.spriteState;
                        state.disabledSprite = notSelectedSprite;
                        state.highlightedSprite = notSelectedSprite;
                        uiElementButton.spriteState = state;
                    }
                }
            }
        }

        /// <summary>
        /// Check and update confirm button & UI image color
        /// </summary>
        public void AllowChangeCostumeDependingOnSelectedElements()
        {
            // Confirm button is only active when the player has costumes and detail bought
            confirmButton.gameObject.SetActive(currentCostume.bought && currentDetail.bought);

            // Reads activeInHierarchy, so the particles are stopped whenever a parent is inactive,
            // even if both selections are bought.
            if (confirmButton.gameObject.activeInHierarchy)
            {
                productSelectedParticles.Play();
            }
            else
            {
                // StopEmittingAndClear, with the children flag set to true, also removes particles
                // already on screen.
                productSelectedParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        /// <summary>
        /// Costume is locked, the player can not buy item
        /// </summary>
        /// <param name="playerUIToBuy"></param>
        public void ShowCaseNotAvailableProduct(PaintshopUICustomizationElement playerUIToBuy)
        {
            // Plays the entry's own sound and refreshes the confirm state.
            SoundManager.PlaySound(playerUIToBuy.customization.soundName);
            AllowChangeCostumeDependingOnSelectedElements();
        }

        /// <summary>
        /// Initializes all scrollable elements
        /// </summary>
        /// <param name="customizationArray"></param>
        /// <param name="uiScrollLooper"></param>
        /// <param name="uiPrefab"></param>
        private void InitializeScrollElements(PlayerCustomizationElement[] customizationArray, UIScrollLooper uiScrollLooper, PaintshopUICustomizationElement uiPrefab)
        {
            // We instantiate and initialize the UI for each element
            PaintshopUICustomizationElement element = null;

            // Each clone is parented to the scroll content and receives its index, the same index
            // Start later passes to SmoothScrollToElement.
            for (int i = 0; i < customizationArray.Length; i++)
            {
                element = Instantiate(uiPrefab, uiScrollLooper.scrollRect.content);
                // CopyFrom fills the clone's own customization object from the array entry instead
                // of sharing the array entry itself.
                element.customization.CopyFrom(customizationArray[i]);
                element.name = element.customization.name;
                element.InitializeUI(this, uiScrollLooper, i);

                // m_uiElements is never cleared here, so each call adds to the elements from
                // earlier calls.
                m_uiElements.Add(element);
            }

            // We init the scroll looper once all the elements are added
            uiScrollLooper.InitScroller();
        }

        /// <summary>
        /// We end up setting the scroller element to the unlocked element for the selected customization.
        /// Even if it isn't bought we show it.
        /// </summary>
        /// <param name="customizationArray"></param>
        /// <param name="uiScroller"></param>
        /// <param name="currentCustomization"></param>
        private void PlaceScrollerToSelectedElement(PlayerCustomizationElement[] customizationArray, UIScrollLooper uiScroller, PlayerCustomizationElement currentCustomization)
        {
            // Finds the first entry whose name matches the given customization and scrolls to it.
            // When there is no match, the scroller stays where it is.
            int scrollToElementIndex = -1;
            for (int i = 0; i < customizationArray.Length; i++)
            {
                if (customizationArray[i].name.Equals(currentCustomization.name))
                {
                    scrollToElementIndex = i;
                    ConsoleProDebug.LogToFilter("Scroller Start Position: " + currentCustomization.name, "Debug");
                    break;
                }
            }

            if (scrollToElementIndex > -1)
            {
                uiScroller.SmoothScrollToElement(scrollToElementIndex, 0.5f);
            }
        }

        /// <summary>
        /// Binds the confirm click half a second later, and only if a ScenesManager instance
        /// exists; otherwise it logs an error.
        /// </summary>
        IEnumerator AddConfirmButtonListenerCR()
        {
            yield return new WaitForSeconds(0.5F);
            if (Singleton<ScenesManager>.Instance != null)
            {
                confirmButton.onClick.AddListener(OnConfirmButtonClicked);
            }
            else
            {
                Debug.LogError("Could not retrieve scenesmanager instance", this.gameObject);
            }
        }

        private void PlayConfirmSound()
        {
            SoundManager.PlaySound(confirmSound);
        }

        /// <summary>
        /// Saves the current data first, then logs the choice, then leaves the screen.
        /// </summary>
        private void OnConfirmButtonClicked()
        {
            PlayConfirmSound();

            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.SaveDataToPlayerPrefs();

            string costume = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name;
            // Strips prefixes and all underscores for analytics. For example, "disguise_red_fish"
            // becomes "redfish".
            costume = costume.Replace("costume", string.Empty);
            costume = costume.Replace("disguise", string.Empty);
            costume = costume.Replace("_", string.Empty);
            GAManagerUnderwater.LogPaintshopEvent("final_choice_disguise", costume);

            string detail = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name;
            detail = detail.Replace("sticker", string.Empty);
            detail = detail.Replace("_", string.Empty);
            GAManagerUnderwater.LogPaintshopEvent("final_choice_sticker", detail);

            // Logs costume and detail together, such as "redfish_star" for the detail
            // "sticker_star".
            GAManagerUnderwater.LogPaintshopEvent("final_choice_combination", costume + "_" + detail);

            // The scene is loaded only after the save and the logging calls have been made.
            Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene();
        }

        /// <summary>
        /// When both current selections are bought, this does the same as confirm, which saves the
        /// data. Otherwise the player's costume and detail are reset to the saved ones and nothing
        /// is saved.
        /// </summary>
        private void OnGoBackButtonClicked()
        {
            // If we haven't bought and used the product we go back to the last changes
            if (currentCostume.bought && currentDetail.bought)
            {
                OnConfirmButtonClicked();
                return;
            }
            PlayConfirmSound();
            PlayerController.Customization.ChangeCostumeToSavedOne(); ;
            PlayerController.Customization.ChangeDetailToSavedOne();

            Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene();
        }
    }
}
