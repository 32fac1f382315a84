/*
 * Localized image component: when SetText is given a value, it loads a Sprite whose address is
 * addressablePath plus that value plus the chosen extension. When the load succeeds, the sprite is
 * put on the Image.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;
using UnityEngine.ResourceManagement;
using UnityEngine.AddressableAssets;

namespace Polyglot
{
    [RequireComponent(typeof(Image))]
    public class LocalizedAddressableImage : LocalizedTextComponent<UnityEngine.UI.Image>
    {
        public enum Extension
        {
            png,
            jpg
        }

        public Extension extension;
        public string addressablePath = "[APPNAME]/Addressable_Resources/Localization/";
        Image image;

        protected override void SetText(UnityEngine.UI.Image image, string value)
        {
            if (image == null)
            {
                Debug.LogWarning("Missing image component for " + name, this);
                return;
            }

            // For example, a path of 'UI/' with the value 'flag' and extension png gives the
            // address 'UI/flag.png'.
            AddressablesManager.LoadAsset<Sprite>(addressablePath + value + "." + extension.ToString(),
                OnImageLoaded);
            // Stored for OnImageLoaded, which assigns the sprite to it.
            this.image = image;
        }

        /// <summary>
        /// Does nothing; text direction has no effect on the image.
        /// </summary>
        protected override void UpdateAlignment(UnityEngine.UI.Image component, LanguageDirection direction)
        {
        }

        void OnImageLoaded(IAsyncOperation<Sprite> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                image.sprite = op.Result;
            }
            else
            {
                Debug.LogError("Addressable image not found");
            }
        }
    }
}
