/*
 * Serializable data for one costume or detail: its shop values, its purchase flags and its lazily
 * loaded sprites. Each Assign method uses the cached sprite if there is one. Otherwise it
 * remembers the target renderer or image and requests the sprite through AddressablesManager,
 * using a path built from the Underwater app constant, the Addressable_Resources folder, the
 * stored name and ".png". The matching callback puts the result into both the target and the
 * cache, then drops the target.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ELLEDEX;
namespace DORVEVO
{
    [Serializable]
    public class PlayerCustomizationElement
    {
        /// <summary>
        /// Serves as the key that matches this element across the customization arrays, and as its
        /// PlayerPrefs key.
        /// </summary>
        public string name;
        public bool isCostume = true;
        /// <summary>
        /// These are path prefixes inside the addressable folder. The door path appends "_door" to
        /// spriteName.
        /// </summary>
        public string spriteName = "Textures/Paintshop/Player/";
        public string uiImageName = "Textures/Paintshop/UI/";
        public string particlesName = "Textures/Paintshop/Particles/";
        /// <summary>
        /// A price of 0 or less makes the element free, and it counts as owned after any load or
        /// reset.
        /// </summary>
        public int price = 1;
        public string carlAnimationSkinName = "normal";
        public Vector3 position;
        public bool bought = false;
        public bool withDoor = false;
        public bool justBought = false;
        public Vector3 uiImageSize = Vector2.one;
        public Sprite uiImageSprite;
        public Sprite doorSprite;
        public Sprite bodySprite;
        public string soundName;
        // reference game objects so the Renderer of main objects
        // can be assigned the sprite after it is loaded
        private SpriteRenderer bodyRend, doorRend;
        private Image UIImage;

        /// <summary>
        /// Copies data fields only. The three cached sprites and any pending targets stay as they
        /// were, so the copy may still load its own sprites.
        /// </summary>
        public void CopyFrom(PlayerCustomizationElement playerCustomizationElement)
        {
            this.name = playerCustomizationElement.name;
            this.isCostume = playerCustomizationElement.isCostume;
            this.spriteName = playerCustomizationElement.spriteName;
            this.uiImageName = playerCustomizationElement.uiImageName;
            this.price = playerCustomizationElement.price;
            this.position = playerCustomizationElement.position;
            this.bought = playerCustomizationElement.bought;
            this.withDoor = playerCustomizationElement.withDoor;
            this.carlAnimationSkinName = playerCustomizationElement.carlAnimationSkinName;
            this.uiImageSize = playerCustomizationElement.uiImageSize;
            this.particlesName = playerCustomizationElement.particlesName;
            this.soundName = playerCustomizationElement.soundName;
            this.justBought = playerCustomizationElement.justBought;
        }

        /// <summary>
        /// Only one pending target is held at a time. A later call made before the load completes
        /// replaces the renderer that will receive the sprite.
        /// </summary>
        public void AssignSprite(SpriteRenderer rend)
        {
            if (bodySprite == null) {
                this.bodyRend = rend;
                AddressablesManager.LoadAsset<Sprite>(ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + spriteName + ".png", OnBodyOrStickerLoaded, false);
            }
            else {
                rend.sprite = bodySprite;
            }
        }

        public void AssignDoorSprite(SpriteRenderer rend)
        {
            if (this.doorSprite == null) {
                this.doorRend = rend;
                AddressablesManager.LoadAsset<Sprite>(ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + this.spriteName + "_door.png", OnDoorLoaded, false);
            }
            else {
                rend.sprite = doorSprite;
            }
        }

		public void AssignUIImage(Image uiImage)
		{
            Debug.Log("assigning ui image: " + uiImage);
            if (this.uiImageSprite == null) {
				this.UIImage = uiImage;
				AddressablesManager.LoadAsset<Sprite>(ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + this.uiImageName + ".png", OnUIImageLoaded, false);
			}
            else {
                uiImage.sprite = uiImageSprite;
            }
            // Set on both paths so the cached case also keeps its aspect ratio.
            uiImage.preserveAspect = true;
        }	

        /// <summary>
        /// On failure the target keeps its old sprite and the cache stays empty, so the next Assign
        /// call requests the load again. The target is cleared either way.
        /// </summary>
        void OnBodyOrStickerLoaded(IAsyncOperation<Sprite> op)
		{
            if (op.Status == AsyncOperationStatus.Succeeded) {
                bodyRend.sprite = op.Result;
                bodySprite = op.Result;
            }
            else {
                Debug.LogError("Could not retrive sprite for disguise!");
            }
            bodyRend = null;
        }

		void OnDoorLoaded(IAsyncOperation<Sprite> op)
		{
            if (op.Status == AsyncOperationStatus.Succeeded) {
                doorRend.sprite = op.Result;
                doorSprite = op.Result;
            }
            else {
                Debug.LogError("Could not retrive sprite for disguise!");
            }
            doorRend = null;
        }

        /// <summary>
        /// Same pattern as the body callback; it also sets preserveAspect on the image that
        /// actually receives the sprite.
        /// </summary>
        void OnUIImageLoaded(IAsyncOperation<Sprite> op)
        {
			if (op.Status == AsyncOperationStatus.Succeeded)
			{
				UIImage.sprite = op.Result;
				uiImageSprite = op.Result;
                UIImage.preserveAspect = true;
			}
            else
            {
				Debug.LogError("Could not retrive sprite for disguise!");
			}
			UIImage = null;
        }
    }
}
