/*
 * Runs a timed carousel of three image slots, each with its own sprite list, beside a description
 * text that cycles through three localization keys. Every timeToUpdate seconds, Update fades the
 * text out, swaps it and fades it back. At the midpoint it starts a coroutine that advances the
 * left, centre and right slots in turn, each one fading through its background image and lighting
 * the matching slide circle. OnEnable resets every slot to its first sprite and takes description
 * keys from sales data when available. It may also swap one slot's first sprite based on the saved
 * free_vehicle preference.
 */
using System.Collections;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BRAMENEX
{
    public class UIImagesChanger : MonoBehaviour
    {
        /// <summary>
        /// In each slot, image shows the current sprite while backgroundImage fades the next one in
        /// on top. currentIndex selects from sprites and also picks the slide circle.
        /// </summary>
        [System.Serializable]
        public struct PurchaseImage
        {
            public Image image;
            public Image backgroundImage;
            public Sprite[] sprites;
            public int currentIndex;
        }

        public PurchaseImage leftImage, centerImage, rightImage;
        public Text descriptionText;
        public string firstDescriptionID = string.Empty, secondDescriptionID = string.Empty, thirdDescriptionID = string.Empty;
        public Sprite[] defaultVehicleSprites;
		/// <summary>
		/// Indexed by a slot's currentIndex, so there must be at least as many circles as the
		/// longest sprites array.
		/// </summary>
		public Image [] slidecircles;
        public float timeToUpdate = 3;
        public float fadeTime = 1;

        private float timer;
        private int currentImage;

        private string freeVehicle = "grue";
        /// <summary>
        /// These are the keys actually shown, chosen in OnEnable from sales data or from the
        /// serialized defaults.
        /// </summary>
        private string trueFirstDescriptionID = string.Empty, trueSecondDescriptionID = string.Empty, trueThirdDescriptionID = string.Empty;

        void OnEnable()
        {
            // ResetIndex needs ref because PurchaseImage is a struct; ResetSprite only reads the
            // fields, so a copy is enough.
            ResetIndex(ref leftImage);
            ResetSprite(leftImage);
            ResetIndex(ref centerImage);
            ResetSprite(centerImage);
            ResetIndex(ref rightImage);
            ResetSprite(rightImage);

            if (Singleton<XMLSerializationManager>.Instance != null && Singleton<XMLSerializationManager>.Instance.InSales &&
                Singleton<XMLSerializationManager>.Instance.CurrentSalesData != null)
            {
                string[] currentSalesDescriptions = { Singleton<XMLSerializationManager>.Instance.CurrentSalesData.salesSpecialText1,
                    Singleton<XMLSerializationManager>.Instance.CurrentSalesData.salesSpecialText2,
                    Singleton<XMLSerializationManager>.Instance.CurrentSalesData.salesSpecialText3
                };
                // A sales text replaces the matching default key only when it is non-empty and
                // exists as a Polyglot key.
                trueFirstDescriptionID = currentSalesDescriptions[0] != string.Empty && Polyglot.Localization.KeyExist(currentSalesDescriptions[0]) ? currentSalesDescriptions[0] : firstDescriptionID;
                trueSecondDescriptionID = currentSalesDescriptions[1] != string.Empty && Polyglot.Localization.KeyExist(currentSalesDescriptions[1]) ? currentSalesDescriptions[1] : secondDescriptionID;
                trueThirdDescriptionID = currentSalesDescriptions[2] != string.Empty && Polyglot.Localization.KeyExist(currentSalesDescriptions[2]) ? currentSalesDescriptions[2] : thirdDescriptionID;
            }
            else
            {
                trueFirstDescriptionID = firstDescriptionID;
                trueSecondDescriptionID = secondDescriptionID;
                trueThirdDescriptionID = thirdDescriptionID;
            }


            descriptionText.text = Polyglot.Localization.Get(trueFirstDescriptionID);

            // Starts at 1 to match the first description just shown. Update increments before use,
            // so the text runs 2, 3, 1, 2, and so on.
            currentImage = 1;
            timer = 0f;

            // Writing into a sprites array changes the array the struct points to, so the swap
            // persists beyond this call. Other stored values leave every array untouched, but each
            // slot still shows its first sprite.
            if (PlayerPrefs.HasKey("free_vehicle"))
            {
                freeVehicle = PlayerPrefs.GetString("free_vehicle");

                if (freeVehicle == "bulldozer")
                {
                    leftImage.sprites[0] = defaultVehicleSprites[0];
                }
                else if (freeVehicle == "pelleteuse")
                {
                    centerImage.sprites[0] = defaultVehicleSprites[1];
                }
                else if (freeVehicle == "foreuse")
                {
                    rightImage.sprites[0] = defaultVehicleSprites[2];
                }

                leftImage.image.sprite = leftImage.sprites[0];
                centerImage.image.sprite = centerImage.sprites[0];
                rightImage.image.sprite = rightImage.sprites[0];
            }
        }

        void Update()
        {
            timer += Time.deltaTime;
            // The timer resets after each switch, so there is one change per timeToUpdate. With 3
            // s, changes happen at about 3, 6 and 9 s.
            if (timer > timeToUpdate)
            {
                currentImage++;
                SetFeatureText(currentImage, () =>
                {
                    StartCoroutine(ChangeSprites(.25f));
                });
                timer = 0f;
                // After 3 the value wraps to 0, so the next increment gives 1 and the first
                // description again.
                if (currentImage > 2)
                {
                    currentImage = 0;
                }
            }
        }

        private void SetIndex(ref PurchaseImage purchaseImage)
        {
			// Every circle is dimmed to a low alpha, then only the circle at the new index is made
			// mostly opaque.
			for(int i = 0; i < slidecircles.Length; ++i)
			{
				slidecircles[i].color = new Color(slidecircles[i].color.r,slidecircles[i].color.g, slidecircles[i].color.b, .23529412f);
			}
            // The index wraps; with three sprites it goes 0, 1, 2, 0.
            if (purchaseImage.currentIndex < purchaseImage.sprites.Length - 1)
            {
                purchaseImage.currentIndex++;
            }
            else
            {
                purchaseImage.currentIndex = 0;
            }
			slidecircles[purchaseImage.currentIndex].color = new Color(slidecircles[purchaseImage.currentIndex].color.r,slidecircles[purchaseImage.currentIndex].color.g, slidecircles[purchaseImage.currentIndex].color.b, .85490197f);
        }

        /// <summary>
        /// A copy works here: the method only reads currentIndex, and the Image fields are
        /// references, so changes reach the scene. The callback sets the front image once the
        /// background fade ends.
        /// </summary>
        private void SetSprite(PurchaseImage purchaseImage)
        {
            purchaseImage.backgroundImage.sprite = purchaseImage.sprites[purchaseImage.currentIndex];
            // The background starts as fully transparent white and fades to opaque over fadeTime.
            purchaseImage.backgroundImage.color = new Color(1f, 1f, 1f, 0f);
            Tween.Launch(LeanTween.alpha(purchaseImage.backgroundImage.GetComponent<RectTransform>(), 1f, fadeTime), delegate
            {
                purchaseImage.image.sprite = purchaseImage.sprites[purchaseImage.currentIndex];
            });
        }

        private void ResetIndex(ref PurchaseImage purchaseImage)
        {
            purchaseImage.currentIndex = 0;
        }

        private void ResetSprite(PurchaseImage purchaseImage)
        {
            purchaseImage.backgroundImage.sprite = purchaseImage.sprites[0];
            purchaseImage.image.sprite = purchaseImage.sprites[0];
        }

        public void SetFeatureText(int ID, UnityAction whenTextChangedCallback)
        {
            string textToSet = string.Empty;
            // IDs other than 1, 2 or 3 leave textToSet empty.
            if (ID == 1)
            {
				textToSet = Polyglot.Localization.Get(trueFirstDescriptionID);
            }
            else if (ID == 2)
            {
				textToSet = Polyglot.Localization.Get(trueSecondDescriptionID);
            }
			else if (ID == 3)
			{
				textToSet = Polyglot.Localization.Get(trueThirdDescriptionID);
			}
            StartCoroutine(ChangeText(textToSet, whenTextChangedCallback));
        }

        private IEnumerator ChangeText(string targetText, UnityAction whenChangedCallback)
        {
            // Fades out from white by 0.1 alpha per frame, taking about ten frames to drop below
            // 0.05.
            WaitForEndOfFrame wef = new WaitForEndOfFrame();
            Color color = Color.white;
            while (descriptionText.color.a > 0.05f)
            {
                color.a -= 0.1f;
                descriptionText.color = color;
                yield return wef;
            }
            color.a = 0f;
            descriptionText.color = color;
            descriptionText.text = targetText;
            // The callback runs while the text is invisible, so Update's sprite change starts at
            // the midpoint of the text swap.
            if (whenChangedCallback != null)
            {
                whenChangedCallback();
            }
            while (descriptionText.color.a < 0.95f)
            {
                color.a += 0.1f;
                descriptionText.color = color;
                yield return wef;
            }
            color.a = 1f;
            descriptionText.color = color;
        }

        IEnumerator ChangeSprites(float time)
        {
            // Slots advance left, centre, right with time seconds between them (0.25 s from
            // Update). Each SetIndex redraws the circles, so the last slot's index decides which
            // one stays lit.
            WaitForSeconds sec = new WaitForSeconds(time);
            SetIndex(ref leftImage);
            SetSprite(leftImage);
            yield return sec;
            SetIndex(ref centerImage);
            SetSprite(centerImage);
            yield return sec;
            SetIndex(ref rightImage);
            SetSprite(rightImage);
            yield break;
        }
    }
}
