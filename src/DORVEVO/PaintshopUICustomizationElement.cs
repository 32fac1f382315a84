/*
 * Drives one clickable entry in a shop scroll list, holding its own copy of a customization entry.
 * InitializeUI must run before any click, because it supplies the controller the click handler
 * writes to. A click makes the entry the controller's current costume or detail and logs
 * analytics. A bought entry is put on the player, and a locked one is only previewed. The entry
 * then refreshes its own colors and star and asks the controller to refresh the confirm button and
 * the selection sprites.
 */
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    /// <summary>
    /// The Button is fetched in Start to bind the click handler, so it must be on the same object.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PaintshopUICustomizationElement : MonoBehaviour
    {
        public Image buttonImage           = null;
        public Image imageRenderer         = null;
        public Image star                  = null;

        private UIScrollLooper scrollLooper = null;
        public PlayerCustomizationElement customization = null;

        private PaintshopController controller = null;

        /// <summary>
        /// Set by InitializeUI from the order in which the controller spawns the entries.
        /// </summary>
        private int index = -1;

        /// <summary>
        /// Tints used only while the entry is not bought; bought entries are reset to white.
        /// </summary>
        public Color notBoughtElementColor = Color.white;
        public Color notBoughtButtonColor = Color.white;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }

        /// <summary>
        /// Stores the controller and scroller, scales the image by the entry's uiImageSize, and
        /// applies the first colors.
        /// </summary>
        public void InitializeUI(PaintshopController controller, UIScrollLooper scrollLooper, int index)
        {
            this.index = index;
            this.scrollLooper = scrollLooper;

            imageRenderer.transform.localScale = customization.uiImageSize;
            this.controller = controller;
            customization.AssignUIImage(this.imageRenderer);
            UpdateUIElement();
        }


        /// <summary>
        /// Bought entries flagged justBought show a star that turns 360 degrees over 5 seconds,
        /// eased and looping back and forth without end. Once the flag is cleared, the star is
        /// hidden and its tweens are cancelled.
        /// </summary>
        public void UpdateUIElement()
        {
            if (!this.customization.bought)
            {
                this.buttonImage.color   = notBoughtButtonColor;
                this.imageRenderer.color = notBoughtElementColor;
                star.gameObject.SetActive(false);
            }
            else
            {
                this.buttonImage.color   = ELLEDEX.Constants.Colors.White;
                this.imageRenderer.color = ELLEDEX.Constants.Colors.White;
                if (customization.justBought)
                {
                    star.gameObject.SetActive(true);
                    LeanTween.rotateAround(star.gameObject, ELLEDEX.Constants.Vectors.Forward, 360.0f, 5f).setEaseInOutSine().setLoopPingPong(-1);
                }
                else
                {
                    star.gameObject.SetActive(false);
                    LeanTween.cancel(star.gameObject);
                }
            }
        }

        /// <summary>
        /// Event called when the button is clicked. It depends on the product state to bought or not.
        /// </summary>
        private void OnButtonClicked()
        {
            // The current selection changes even for locked entries, which is why the controller
            // hides the confirm button until both selections are bought.
            if (customization.isCostume)
            {
                controller.currentCostume = customization;
            }
            else
            {
                controller.currentDetail = customization;
            }

            LogProductSelectedAnalytics();

            if (customization.bought)
            {
                AssignCustomizationToPlayer();
                // Clearing justBought stops the star from showing again, and the data instance is
                // then updated from this element.
                if (customization.justBought)
                {
                    // With this we know that we have already shown the star icon
                    customization.justBought = false;
                    ScriptableObjectAddressable<PlayerCustomizationData>.Instance.CopyCustomizationElementFromPainthopUIElement(this);
                    controller.productBoughtParticles.Play();
                }
            }
            else
            {
                // A locked entry is previewed on the player through the false path in
                // ShowcaseUnavailableProduct.
                ShowcaseUnavailableProduct();
            }
            // This order refreshes this entry first, then the confirm button and particles, then
            // every entry's selection sprite.
            this.UpdateUIElement();
            this.controller.AllowChangeCostumeDependingOnSelectedElements();
            this.controller.UpdateSelectedUI();
        }

        private void LogProductSelectedAnalytics()
        {
            // Builds a category-prefixed key. For example, a detail named "sticker_blue" becomes
            // "blue", then "sticker_blue", and is logged as "sticker_blue_all" and then
            // "sticker_blue_locked" or "sticker_blue_bought".
            string costumeDetail = customization.name;
            costumeDetail = costumeDetail.Replace("sticker", string.Empty);
            costumeDetail = costumeDetail.Replace("costume", string.Empty);
            costumeDetail = costumeDetail.Replace("disguise", string.Empty);
            costumeDetail = costumeDetail.Replace("_", string.Empty);
            costumeDetail = costumeDetail.Insert(0, customization.isCostume ? "disguise_" : "sticker_");

            GAManagerUnderwater.LogPaintshopEvent("click", costumeDetail + "_all");
            if (customization.bought)
            {
                GAManagerUnderwater.LogPaintshopEvent("click", costumeDetail + "_bought");
            }
            else
            {
                GAManagerUnderwater.LogPaintshopEvent("click", costumeDetail + "_locked");
            }
        }

        /// <summary>
        /// Assign the bought costume to the player
        /// </summary>
        private void AssignCustomizationToPlayer()
        {
            // Returns without changing the look or playing the sound if the player's customization
            // is missing.
            if (!PlayerController.Customization)
            {
                Debug.LogError("Please Assign Player Customization!");
                return;
            }
            ConsoleProDebug.LogToFilter("Assigning customization: " + customization.name, "Debug");
            // This bought path passes true to ChangeCostume or ChangeDetail, where the preview
            // path in ShowcaseUnavailableProduct passes false.
            if (customization.isCostume)
            {
                PlayerController.Customization.ChangeCostume(customization, true);
            }
            else
            {
                PlayerController.Customization.ChangeDetail(customization, true);
            }
            SoundManager.PlaySound(customization.soundName);
        }
        
        /// <summary>
        /// Show the item to the player without buying it
        /// </summary>
        private void ShowcaseUnavailableProduct()
        {
            if (customization.isCostume)
            {
                PlayerController.Customization.ChangeCostume(customization, false);
            }
            else
            {
                PlayerController.Customization.ChangeDetail(customization, false);
            }
            SoundManager.PlaySound(customization.soundName);
        }
    }
}
