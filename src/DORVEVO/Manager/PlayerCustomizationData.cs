/*
 * Holds the costume and detail catalogues, a separate purchase queue and the equipped pair, and
 * keeps them in step with PlayerPrefs. Each element's bought flag is stored as an int under the
 * element's own name. The equipped costume and detail are stored by name under two fixed keys.
 * Star rewards go through UpdateCurrentElementToBuy: it marks the first unbought queue entry,
 * mirrors it into the catalogues through UpdateProductBought, and saves. Element names are the
 * shared key across all three arrays and PlayerPrefs, so renaming an element breaks both the
 * matching and its saved state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;
using UnityEngine.AddressableAssets;
using ELLEDEX;
using DORVEVO;
namespace DORVEVO.Manager
{
    [CreateAssetMenu(fileName = "PlayerCustomizationData.asset", menuName = "Custom/ Underwater Player Customization", order = 1)]
    public class PlayerCustomizationData : ScriptableObjectAddressable<PlayerCustomizationData>
    {
        /// <summary>
        /// customizationOrderToBuy holds its own element objects, filled from the other two arrays
        /// by name in CopyBuyOrderDataArrayFromOtherArrays. Its order decides which element stars
        /// unlock next.
        /// </summary>
        [Header("Customization Elements")]
        public PlayerCustomizationElement[] customizationCostumes;
        public PlayerCustomizationElement[] customizationDetails;
        public PlayerCustomizationElement[] customizationOrderToBuy;
        /// <summary>
        /// currentCostume and currentDetail are saved by name and restored on load.
        /// currentElementToBuy points into customizationOrderToBuy, or is null when every queue
        /// entry is bought.
        /// </summary>
        [Header("Current Player Customization")]
        public PlayerCustomizationElement currentCostume;
        public PlayerCustomizationElement currentDetail;
        public PlayerCustomizationElement currentElementToBuy;
        private const string kCurrentCostume = "current_costume";
        private const string kCurrentDetail = "current_detail";
        public Sprite LastProductUnlockedSprite { get; set; }
        /// <summary>
        /// Raised from UpdateCurrentElementToBuy with the next element still to buy after a
        /// purchase, or with null when the queue is exhausted.
        /// </summary>
        public static UnityAction<PlayerCustomizationElement> OnProductUnlocked;
        /// <summary>
        /// Copies each costume, then each detail, onto the first queue entry with the same name.
        /// Queue entries with no match keep their values. A name found in both catalogues ends with
        /// the detail's data, because details are copied second.
        /// </summary>
        public void CopyBuyOrderDataArrayFromOtherArrays()
        {
            for (int i = 0; i < customizationCostumes.Length; i++) {
                for (int j = 0; j < customizationOrderToBuy.Length; j++) {
                    if (customizationCostumes[i].name.Equals(customizationOrderToBuy[j].name)) {
                        customizationOrderToBuy[j].CopyFrom(customizationCostumes[i]);
                        break;
                    }
                }
            }

            for (int i = 0; i < customizationDetails.Length; i++) {
                for (int j = 0; j < customizationOrderToBuy.Length; j++) {
                    if (customizationDetails[i].name.Equals(customizationOrderToBuy[j].name)) {
                        customizationOrderToBuy[j].CopyFrom(customizationDetails[i]);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Picks a catalogue by the UI element's isCostume flag and overwrites the first entry with
        /// a matching name; if no name matches, nothing changes. CopyFrom leaves the catalogue
        /// entry's cached sprites untouched.
        /// </summary>
        public void CopyCustomizationElementFromPainthopUIElement(PaintshopUICustomizationElement uiElement)
        {
            if (uiElement.customization.isCostume) {
                for (int i = 0; i < this.customizationCostumes.Length; ++i) {
                    if (this.customizationCostumes[i].name.Equals(uiElement.customization.name)) {
                        this.customizationCostumes[i].CopyFrom(uiElement.customization);
                        break;
                    }
                }
            } else {
                for (int i = 0; i < this.customizationDetails.Length; ++i) {
                    if (this.customizationDetails[i].name.Equals(uiElement.customization.name)) {
                        this.customizationDetails[i].CopyFrom(uiElement.customization);
                        break;
                    }
                }
            }
        }		

		/// <summary>
		/// Example: the queue has prices [0 (bought), 5, 10] and Stars is 6. Entry 1 is marked
		/// bought, stars are reset, and the catalogues are updated and saved without equipping.
		/// currentElementToBuy then moves to entry 2, which is passed to OnProductUnlocked. If
		/// every entry is already bought, stars are reset and the event receives null.
		/// </summary>
		public void UpdateCurrentElementToBuy()
        {
            currentElementToBuy = null;

            for (int i = 0; i < customizationOrderToBuy.Length; i++) {
                if (!customizationOrderToBuy[i].bought) {
                    currentElementToBuy = customizationOrderToBuy[i];
                    // Marks the entry bought as soon as stars cover its price. The block after the
                    // loop repeats the same comparison and carries out the reset, save and event.
                    if (ScoreManager.Stars >= customizationOrderToBuy[i].price) {
                        ConsoleProDebug.LogToFilter("Product Bought: " + customizationOrderToBuy[i].name, "Debug");
                        customizationOrderToBuy[i].bought = true;
                    }
                    break;
                }
            }

            if (currentElementToBuy == null) {
                ConsoleProDebug.LogToFilter("No product to unlock found", "Debug");
                Singleton<ScoreManager>.Instance.RestartNumberOfStars();
                if (OnProductUnlocked != null)
                    OnProductUnlocked(null);

                return;
            }

           // Stars have not changed since the loop, so this holds exactly when the loop bought the
           // entry.
           if (ScoreManager.Stars >= currentElementToBuy.price) {
                Singleton<ScoreManager>.Instance.RestartNumberOfStars();
                ConsoleProDebug.LogToFilter("Product bought, reseting stars", "Debug");
                currentElementToBuy.bought = true;
                currentElementToBuy.justBought = true;
                UpdateProductBought(currentElementToBuy, false);
                if (OnProductUnlocked != null) {
                    // The advance only happens when someone is subscribed. With no subscriber, or
                    // no unbought entry left, currentElementToBuy stays on the element just
                    // bought.
                    for(int i = 0; i < customizationOrderToBuy.Length; ++i) {
                        if (!customizationOrderToBuy[i].bought) {
                            ConsoleProDebug.LogToFilter("Next product to buy: " + customizationOrderToBuy[i].name, "Debug");
                            this.currentElementToBuy = customizationOrderToBuy[i];
                            break;
                        }
                    }
                    OnProductUnlocked(currentElementToBuy);
                }
            }
        }

        /// <summary>
        /// Sets bought and justBought on every catalogue entry with a matching name; the loop does
        /// not stop at the first match. It saves even when nothing matches. When equipping, the
        /// passed object itself, not the catalogue entry, becomes current on the shared Instance
        /// and on PlayerController.Customization.
        /// </summary>
        public void UpdateProductBought(PlayerCustomizationElement productBought, bool equip = true)
        {
            if (productBought == null || string.IsNullOrEmpty(productBought.name))
            {
                Debug.LogError("trying to updated a null product");
                return;
            }

            if (productBought.isCostume) {
                for (int i = 0; i < this.customizationCostumes.Length; ++i) {
                    if (this.customizationCostumes[i].name.Equals(productBought.name)) {
                        ConsoleProDebug.LogToFilter("product bought found. Updating values", "Debug");
                        this.customizationCostumes[i].bought = true;
                        this.customizationCostumes[i].justBought = true;
                        if (equip) {
                            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume = productBought;
                            PlayerController.Customization.currentCostume = productBought;
                        }
                    }
                }
            } else {
                for (int i = 0; i < this.customizationDetails.Length; ++i) {
                    if (this.customizationDetails[i].name.Equals(productBought.name)) {
                        ConsoleProDebug.LogToFilter("product bought found. Updating values", "Debug");
                        this.customizationDetails[i].justBought = true;
                        this.customizationDetails[i].bought = true;
                        if (equip) {
                            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail = productBought;
                            PlayerController.Customization.currentDetail = productBought;
                        }
                    }
                }
            }
            this.SaveDataToPlayerPrefs();
        }

        /// <summary>
        /// Writes 1 for each element that is bought or free (price 0 or less) and 0 otherwise. For
        /// example, price 0 with bought false still writes 1. The queue array is not written; on
        /// load it reads its flags from the same name keys.
        /// </summary>
        public void SaveDataToPlayerPrefs()
        {
            ConsoleProDebug.LogToFilter("saving data to player prefs", "Debug");
            
            for (int i = 0; i < this.customizationCostumes.Length; i++) {
                if (this.customizationCostumes[i] != null) {
                    string key = this.customizationCostumes[i].name;
                    int value = (this.customizationCostumes[i].bought || this.customizationCostumes[i].price <= 0) ? 1 : 0;
                    PlayerPrefs.SetInt(key, value);
                }
            }

            for (int i = 0; i < this.customizationDetails.Length; i++) {
                if (this.customizationDetails[i] != null) {
                    string key = this.customizationDetails[i].name;
                    int value = (this.customizationDetails[i].bought || this.customizationDetails[i].price <= 0) ? 1 : 0;
                    PlayerPrefs.SetInt(key, value);
                }
            }
            PlayerPrefs.SetString(kCurrentCostume, currentCostume != null ? currentCostume.name : string.Empty);
            PlayerPrefs.SetString(kCurrentDetail, currentDetail != null ? currentDetail.name : string.Empty);
        }

        /// <summary>
        /// Free elements are forced to 1 before reading, so they load as bought whatever was saved;
        /// a missing key reads as 0. Queue entries read the same name keys, so they share their
        /// catalogue twin's saved state. If no element matches a saved current name, the current
        /// field keeps its previous value.
        /// </summary>
        public void LoadDataFromPlayerPrefs()
        {
            ConsoleProDebug.LogToFilter("loading data from player prefs", "Debug");
            
            for (int i = 0; i < this.customizationCostumes.Length; i++) {
                if (this.customizationCostumes[i] != null) {
                    //two default skins changed to 0, but need to be always bought (it doesn't matter the price)
                    if (this.customizationCostumes[i].price <= 0) {
                        PlayerPrefs.SetInt(this.customizationCostumes[i].name, 1);
                    }
                    this.customizationCostumes[i].bought = PlayerPrefs.GetInt(this.customizationCostumes[i].name, 0) >= 1;
                    // With no saved costume name, each entry whose name contains "default" becomes
                    // current in turn, so the last one wins. With a saved name, only the exact
                    // match is taken.
                    if (string.IsNullOrEmpty(PlayerPrefs.GetString(kCurrentCostume)) && customizationCostumes[i].name.Contains("default")) {
                        currentCostume = customizationCostumes[i];
                    }
                    else if (PlayerPrefs.GetString(kCurrentCostume).Equals(customizationCostumes[i].name)) {
                        this.currentCostume = this.customizationCostumes[i];
                    }
                }
            }

            for (int i = 0; i < this.customizationDetails.Length; i++) {
                if (this.customizationDetails[i] != null) {
                    if (this.customizationDetails[i].price <= 0) {
                        PlayerPrefs.SetInt(this.customizationDetails[i].name, 1);
                    }
                    this.customizationDetails[i].bought = PlayerPrefs.GetInt(this.customizationDetails[i].name, 0) >= 1;
                    // With no saved detail, the last entry whose name contains "default" becomes
                    // current.
                    if (string.IsNullOrEmpty(PlayerPrefs.GetString(kCurrentDetail)) && customizationDetails[i].name.Contains("default")) {
                        currentDetail = customizationDetails[i];
                    }
                    else if (PlayerPrefs.GetString(kCurrentDetail).Equals(customizationDetails[i].name)) {
                        this.currentDetail = this.customizationDetails[i];
                    }
                }
            }

            for (int i = 0; i < this.customizationOrderToBuy.Length; i++) {
                if (this.customizationOrderToBuy[i] != null) {
                    if (this.customizationOrderToBuy[i].price <= 0) {
                        PlayerPrefs.SetInt(this.customizationOrderToBuy[i].name, 1);
                    }
                    this.customizationOrderToBuy[i].bought = PlayerPrefs.GetInt(this.customizationOrderToBuy[i].name, 0) >= 1;
                }
            }
        }

        /// <summary>
        /// Picks the first free costume and detail as current, then calls ResetPlayerCustomization.
        /// That call reassigns current to the last entry whose name contains "default", so the free
        /// pick only stands when no name matches.
        /// </summary>
        public static void PrepareForBuild()
        {
            if (Instance == null) {
                Debug.Log("No instance found, returning");
                return;
            }

            Debug.Log("***Preparing Player Customization Data for Build");

            for (int i = 0; i < Instance.customizationCostumes.Length; i++) {
                if (Instance.customizationCostumes[i] != null && Instance.customizationCostumes[i].price <= 0) {
                    Instance.currentCostume = Instance.customizationCostumes[i];
                    break;
                }
            }

            for (int i = 0; i < Instance.customizationDetails.Length; i++) {
                if (Instance.customizationDetails[i] != null && Instance.customizationDetails[i].price <= 0) {
                    Instance.currentDetail = Instance.customizationDetails[i];
                    break;
                }
            }

            ResetPlayerCustomization();

            Debug.Log("***Player Customization Data prepared for Build without errors");
        }
		
		/// <summary>
		/// Returns Instance to a new-player state. Stars go to 0, and each element's isCostume is
		/// forced to match the array holding it. Free elements become bought and all others
		/// unbought, both in memory and in PlayerPrefs, and justBought is cleared. The empty saved
		/// current names make the next load fall back to the "default" entries.
		/// </summary>
		public static void ResetPlayerCustomization()
        {
            if (Instance == null) {
                Debug.Log("No instance found, returning");
                return;
            }
            PlayerPrefs.SetInt(ScoreManager.kStars, 0);

            for(int i = 0; i < Instance.customizationCostumes.Length; i++) {
                if (Instance.customizationCostumes[i] != null) {
                    Instance.customizationCostumes[i].isCostume = true;
                    PlayerPrefs.SetInt(Instance.customizationCostumes[i].name, Instance.customizationCostumes[i].price <= 0 ? 1 : 0);
                    Instance.customizationCostumes[i].bought = Instance.customizationCostumes[i].price <= 0;
                    Instance.customizationCostumes[i].justBought = false;

                    if (Instance.customizationCostumes[i].name.Contains("default")) {
                        Instance.currentCostume = Instance.customizationCostumes[i];
                    }
                }
            }

            for (int i = 0; i < Instance.customizationDetails.Length; i++) {
                if (Instance.customizationDetails[i] != null) {
                    Instance.customizationDetails[i].isCostume = false;
                    PlayerPrefs.SetInt(Instance.customizationDetails[i].name, Instance.customizationDetails[i].price <= 0 ? 1 : 0);
                    Instance.customizationDetails[i].bought = Instance.customizationDetails[i].price <= 0;
                    Instance.customizationDetails[i].justBought = false;

                    if (Instance.customizationDetails[i].name.Contains("default")) {
                        Instance.currentDetail = Instance.customizationDetails[i];
                    }
                }
            }

            // Carries the freshly reset catalogue values into the queue entries that match by
            // name. The loop after it resets bought and justBought again, which also covers queue
            // entries with no catalogue match.
            Instance.CopyBuyOrderDataArrayFromOtherArrays();

            for (int i = 0; i < Instance.customizationOrderToBuy.Length; i++) {
                if (Instance.customizationOrderToBuy[i] != null) {
                    Instance.customizationOrderToBuy[i].bought = Instance.customizationOrderToBuy[i].price <= 0;
                    Instance.customizationOrderToBuy[i].justBought = false;
                }
            }

            PlayerPrefs.SetString(kCurrentCostume, string.Empty);
            PlayerPrefs.SetString(kCurrentDetail, string.Empty);

            Debug.Log("***Editor player customization data reseted without errors***");
        }
    }
    
}
