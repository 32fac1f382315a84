/*
 * Drives the player's costume and sticker sprites from a shared PlayerCustomizationData asset
 * reached through an addressable singleton. Start uses the asset at once if it exists, or waits
 * for its initialized event; OnCustomizationInit then restores values from PlayerPrefs and applies
 * the stored costume and detail, or falls back to the default costume and no detail. ChangeCostume
 * and ChangeDetail update the renderers, the door and the animation skin, and on request write the
 * choice into the asset's current fields, which the ChangeXToSavedOne methods read back. Saving
 * here only sets those fields; this class writes nothing to PlayerPrefs itself.
 */
namespace DORVEVO
{
    using DORVEVO.Manager;
    using UnityEngine;

    public class PlayerCustomization : MonoBehaviour
    {
        /// <summary>
        /// detailRenderer shows the sticker, bodyRenderer the costume, and doorRenderer receives
        /// the costume's door sprite and is shown or hidden by the sticker.
        /// </summary>
        [Header("References")]
        public SpriteRenderer detailRenderer;
        public SpriteRenderer bodyRenderer;
        public SpriteRenderer doorRenderer;

        /// <summary>
        /// Hold the last elements applied on this component; the stored choice lives in the data
        /// asset's currentCostume and currentDetail.
        /// </summary>
        [Header("Read Only")]
        public PlayerCustomizationElement currentDetail;
        public PlayerCustomizationElement currentCostume;

        /// <summary>
        /// defaultCostumeId is matched with Contains against costume names in
        /// ResetToDefaultCostume.
        /// </summary>
        [Header("Params")]
        public string defaultCostumeId = "costume_default";
        public string defaultDetailId = "sticker_default";

        private void Start()
        {
            if(ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null)
            {
                // Passing true stands in for the event's found flag, so both paths share
                // OnCustomizationInit.
                OnCustomizationInit(ScriptableObjectAddressable<PlayerCustomizationData>.Instance, true);
            }
            else
            {
                ScriptableObjectAddressable<PlayerCustomizationData>.OnScriptableObjectSingletonInitialized += OnCustomizationInit;
            }
        }

        private void OnCustomizationInit(PlayerCustomizationData instance, bool found)
        {
            if (found)
            {
                // Must run before the checks below so they read the values restored from
                // PlayerPrefs.
                ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();

                // An element counts as set only when it exists and has a non-empty name; otherwise
                // the default costume is looked up by name.
                if(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume != null &&
                    !string.IsNullOrEmpty(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name))
                {
                    ConsoleProDebug.LogToFilter("Start Costume: " + ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name, "Debug");
                    // Passing true writes the same element back into currentCostume, leaving the
                    // stored value as it was.
                    ChangeCostume(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume, true);
                }
                else
                {
                    ConsoleProDebug.LogToFilter("No start costume found", "Debug");
                    ResetToDefaultCostume();
                }

                if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail != null &&
                    !string.IsNullOrEmpty(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name))
                {
                    ConsoleProDebug.LogToFilter("Start Sticker: " + ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name, "Debug");
                    ChangeDetail(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail, true);
                }
                else
                {
                    ConsoleProDebug.LogToFilter("No start sticker found", "Debug");
                    // RemoveDetail only hides the sticker; currentDetail on this component and in
                    // the asset keep whatever they held.
                    RemoveDetail();
                }
            }
            else
            {
                Debug.LogError("Player customization Instance not found!");
            }
        }


        public void ChangeCostume(PlayerCustomizationElement customization, bool saveToData)
        {
            // When either the body renderer or the data asset is missing, nothing changes, not
            // even the stored data.
            if (bodyRenderer == null || ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                Debug.LogError("no detail renderer to remove detail or customization instance is null", gameObject);
                return;
            }

            // An element with no sprite name hides the body and leaves the animation skin as it
            // was.
            if(string.IsNullOrEmpty(customization.spriteName))
            {
                currentCostume = customization;
                bodyRenderer.gameObject.SetActive(false);
                Debug.Log("is empty detail");
            }
            else
            {
                currentCostume = customization;

                currentCostume.AssignSprite(bodyRenderer);
                bodyRenderer.gameObject.SetActive(true);

                // currentCostume was just assigned, so the animation and its spine reference
                // decide whether the skin switches; if they are missing an error is logged but the
                // new sprite stays.
                if (PlayerController.Animation != null && PlayerController.Animation.spine != null && currentCostume != null)
                {
                    // Switch the animation skin to match the new costume
                    PlayerController.Animation.ChangeSkin(currentCostume.carlAnimationSkinName);
                }
                else
                {
                    Debug.LogError("Could not assign new costume!");
                }
            }

            // The door sprite follows the costume in both branches, including a costume with an
            // empty sprite name.
            if(doorRenderer)
            {
                customization.AssignDoorSprite(doorRenderer);
            }

            // Saving also happens for an empty costume, so that element can become the stored
            // choice.
            if (saveToData)
            {
                SaveCostumeToData(customization);
            }
        }

        public void ResetToDefaultCostume()
        {
            PlayerCustomizationElement defaultCustomization = null;
            // Linear scan where the first non-null costume whose name contains defaultCostumeId
            // wins, e.g. "costume_default_blue" matches "costume_default"; if none matches,
            // nothing changes.
            for (int i = 0; i < ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes.Length; i++)
            {
                if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i] != null &&
                    ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i].name.Contains(defaultCostumeId))
                {
                    defaultCustomization = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i];
                    break;
                }
            }

            if (defaultCustomization != null)
            {
                ChangeCostume(defaultCustomization, true);
            }
        }

        public void SaveCostumeToData(PlayerCustomizationElement customization)
        {
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume = customization;
        }

        public void ChangeDetail(PlayerCustomizationElement customization, bool saveToData)
        {
            if (detailRenderer == null || ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                Debug.LogError("no detail renderer to remove detail or customization instance is null", gameObject);
                return;
            }

            // An empty sprite name still becomes currentDetail, then RemoveDetail hides the
            // sticker and shows the door.
            if (string.IsNullOrEmpty(customization.spriteName))
            {
                currentDetail = customization;
                RemoveDetail();
            }
            else
            {
                currentDetail = customization;   

                currentDetail.AssignSprite(detailRenderer);
                
                // Each element carries its own offset, applied as the sticker renderer's local
                // position.
                detailRenderer.transform.localPosition = currentDetail.position;
                detailRenderer.gameObject.SetActive(true);

                if(doorRenderer != null)
                {
                    // The door is shown only when the new sticker's withDoor flag is set.
                    doorRenderer.gameObject.SetActive(currentDetail != null && currentDetail.withDoor);
                }
            }            

            if (saveToData)
            {
                // currentDetail equals customization at this point, so either branch stores the
                // passed element.
                SaveDetailsToData(currentDetail);
            }
        }

        
        public void SaveDetailsToData(PlayerCustomizationElement customization)
        {
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail = customization;
        }

        public void RemoveDetail()
        {
            if (detailRenderer == null)
            {
                Debug.LogError("no detail renderer to remove detail", gameObject);
                return;
            }
            
            // The door is shown again whenever the sticker is removed, and the sprite is cleared
            // so the hidden renderer keeps no old image.
            if (doorRenderer != null)
                doorRenderer.gameObject.SetActive(true);
            detailRenderer.gameObject.SetActive(false);
            detailRenderer.sprite = null;
        }

        public void ChangeCostumeToSavedOne()
        {
            // Reapplies the costume stored in the data asset and writes it back, which leaves the
            // stored value unchanged; ChangeDetailToSavedOne does the same for the sticker.
            ChangeCostume(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume, true);
        }

        public void ChangeDetailToSavedOne()
        {
            ChangeDetail(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail, true);
            
        }
    }
}
