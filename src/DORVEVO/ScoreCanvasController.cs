/*
 * Drives a HUD gauge that shows how close the player's stars are to paying for the next
 * customization product. It also shows flying star icons and a reveal when a product is unlocked.
 * Start waits for PlayerCustomizationData, subscribes to its unlock event and sets the first fill.
 * PlayCoinAnimation queues a fill target and raises a playing flag; Update turns that flag into a
 * fade-in, a walk through the queued targets and a fade-out. When an unlock has been reported and
 * a queued target reaches zero, Update starts the reveal, whose tween callbacks load the next
 * product image and finally call HideAnimation. The fill is 1 at zero progress and falls to 0 as
 * the stars reach the price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORVEVO.Manager;
using ELLEDEX;
using MM.Constants;
using TMPro;

namespace DORVEVO
{
    public class ScoreCanvasController : Singleton<ScoreCanvasController>
    {
        #region Variables
        #region Star Group
        [HeaderAttribute("Star Group")]
        public MapUIMenuController mapUIController;
        public RectTransform uiStarsParent;
        public CanvasGroup unlockCanvasGroup;
        public Image imageCurrentProductToUnlock;
        public RectTransform blueCache;
        public Image filledImage;
        #endregion

        #region Unlock group
        [HeaderAttribute("Unlock Group")]
        public bool isMap = true;
        /// <summary>
        /// Used as the t of Mathf.SmoothStep each frame. With 0.2 the fill covers 3·0.2² − 2·0.2³ =
        /// 0.104 of the remaining gap per frame.
        /// </summary>
        public float fillingStep = 0.2f;
        [Range(0f, 1f)]
        public float currentFilledAmount = 1f;
        /// <summary>
        /// Once the unlock timer passes this value plus 0.25 s and the fill is within m_marginError
        /// of its target, Update stops the animation.
        /// </summary>
        public float timeToHide = 3f;
        /// <summary>
        /// Seconds after the animation starts before the canvas fades in and the unlock timer
        /// begins counting.
        /// </summary>
        public float delayShowTime = 1f;
        [SerializeField]
        private float m_marginError = 0.05f;
        #endregion

        #region Product Unlocked
        [HeaderAttribute("Product Unlocked Group")]
        public Image unlockedProductImage;
        public Image nothingToUnlockImage;
        public RectTransform paintshopMenuLastProductBoughtRectTransform;
        public Image paintshopMenuLastProductBoughtImage;
        public float productUnlockedAnimDelay = 0.75f;
        #endregion

        #region Sounds
        [HeaderAttribute("Sounds")]
        public string coinTakenSound = "Paintshop/sfx_anim_star_collect_2";
        public string coinUIPlaySound = "Paintshop/sfx_anim_star_collect_1";
        public string productUnlockedAnimSound = "Paintshop/sfx_customization_yes";
        #endregion

        #region Read Only
        [HeaderAttribute("Read Only")]
        public bool allowAnimation = true;
        [SerializeField]
        private bool m_objectUnlocked;
        [SerializeField]
        private bool m_playingUnlockedAnimation;
        [SerializeField]
        private float m_targetFilledAmount;
        [SerializeField]
        private List<float> m_nextFilledAmountValues = new List<float>();
        /// <summary>
        /// The flag's value on the previous frame; Update compares it to find the frame the
        /// animation starts.
        /// </summary>
        private bool m_lastPlayingUnlockAnimation;
        private float m_timerUnlock;
        private float m_timerDelay;
        /// <summary>
        /// Waits 2.5 s before a flying star is retired.
        /// </summary>
        private WaitForSeconds waitTwoSeconds = new WaitForSeconds(2.5f);
        /// <summary>
        /// Replaced in Start with 0.75 s on the map and 0.25 s elsewhere.
        /// </summary>
        private WaitForSeconds waitForHidingTime = new WaitForSeconds(0.75f);
        private PlayerCustomizationElement currentElementToBuy;
        public float starsSpeed = 0.5f;
        private CanvasGroup[] uiStars;
        #endregion
        #endregion

        #region Unity Callbacks
        protected override void OnAwake()
        {
            allowAnimation = true;
        }

        /// <summary>
        /// Runs as a coroutine so it can wait frame by frame for PlayerCustomizationData; nothing
        /// after that loop is set up until the instance exists.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            waitForHidingTime = isMap ? new WaitForSeconds(0.75f) : new WaitForSeconds(0.25f);

            if (unlockCanvasGroup)
            {
                unlockCanvasGroup.alpha = 0;
                unlockCanvasGroup.blocksRaycasts = false;
                unlockCanvasGroup.gameObject.SetActive(false);
            }

            if (uiStarsParent)
            {
                // Every child of uiStarsParent needs a CanvasGroup. Hidden stars form a pool, and
                // ShowUIStar takes the first inactive one.
                uiStars = new CanvasGroup[uiStarsParent.childCount];
                for (int i = 0; i < uiStarsParent.childCount; ++i)
                {
                    uiStars[i] = uiStarsParent.GetChild(i).GetComponent<CanvasGroup>();
                    uiStars[i].alpha = 0;
                    uiStars[i].gameObject.SetActive(false);
                }
            }

            while (PlayerCustomizationData.Instance == null)
            {
                yield return null;
            }

            PlayerCustomizationData.Instance.UpdateCurrentElementToBuy();
            PlayerCustomizationData.OnProductUnlocked += OnProductUnlockedCallback;

            imageCurrentProductToUnlock.name = "product_to_unlock";

            currentElementToBuy = PlayerCustomizationData.Instance.currentElementToBuy;
            if (currentElementToBuy != null && (!string.IsNullOrEmpty(currentElementToBuy.uiImageName) || !string.IsNullOrEmpty(currentElementToBuy.spriteName)))
            {
                PlayerCustomizationData.Instance.currentElementToBuy.AssignUIImage(imageCurrentProductToUnlock);
                // Uses one star fewer than the current count. With 3 stars and price 10 this gives
                // 1 − 2/10 = 0.8. With 11 stars and price 10 it gives 0, which is reset to 1.
                m_targetFilledAmount = 1 - ((ScoreManager.Stars - 1) / (float)PlayerCustomizationData.Instance.currentElementToBuy.price);
                if (m_targetFilledAmount <= 0.0f) m_targetFilledAmount = 1;
            }
            else
            {
                // With nothing to buy the gauge starts at 0. Off the map, a missing sprite swaps
                // the product image for nothingToUnlockImage.
                m_targetFilledAmount = 0;
                if (!isMap && imageCurrentProductToUnlock.sprite == null)
                {
                    imageCurrentProductToUnlock.gameObject.SetActive(false);
                    if (nothingToUnlockImage)
                    {
                        nothingToUnlockImage.gameObject.SetActive(true);
                    }
                }
            }

            currentFilledAmount = m_targetFilledAmount;
            filledImage.fillAmount = currentFilledAmount;

            // unlockedProductImage starts as a hidden copy of the current product sprite.
            // PlayCoinAnimation and ShowUIStar test this sprite for null to decide whether there
            // is a product to animate toward.
            unlockedProductImage.sprite = imageCurrentProductToUnlock.sprite;
            unlockedProductImage.gameObject.SetActive(false);

            m_playingUnlockedAnimation = false;

            SetPaintshopLastProductBoughtSprite();
            if (paintshopMenuLastProductBoughtRectTransform != null) paintshopMenuLastProductBoughtRectTransform.gameObject.SetActive(false);
        }
        private void Update()
        {
            if (!unlockCanvasGroup)
                return;

            // HideAnimation snaps the fill to the current star count and clears the queue.
            if (m_playingUnlockedAnimation && !allowAnimation)
            {
                HideAnimation();
                m_playingUnlockedAnimation = false;
            }

            if (m_playingUnlockedAnimation)
            {
                // Things to do the first time
                if (m_playingUnlockedAnimation != m_lastPlayingUnlockAnimation)
                {
                    m_timerDelay = 0;
                    m_timerUnlock = 0;
                    unlockCanvasGroup.gameObject.SetActive(true);
                    if (isMap && blueCache != null)
                    {
                        // The blue backing is shown only when there is a product sprite to sit on
                        // it.
                        blueCache.gameObject.SetActive(imageCurrentProductToUnlock.sprite != null);
                    }

                    if (imageCurrentProductToUnlock.sprite == null)
                    {
                        filledImage.gameObject.SetActive(false);
                        imageCurrentProductToUnlock.gameObject.SetActive(false);

                        if (!isMap) nothingToUnlockImage.gameObject.SetActive(true);
                    }
                    else filledImage.gameObject.SetActive(true);
                }

                // Nothing below runs until delayShowTime has passed. After that, alpha rises by
                // 1.5 per second and reaches 1 about 0.67 s later.
                m_timerDelay += Time.deltaTime;
                if (m_timerDelay >= delayShowTime)
                {
                    m_timerUnlock += Time.deltaTime;
                    unlockCanvasGroup.alpha += (Time.deltaTime * 1.5f);
                    // Moves to the next queued target only when the fill is within m_marginError
                    // of the current one. The unlock timer restarts at 0 on the map and at 0.6
                    // elsewhere, so off the map the hide check below comes 0.6 s sooner.
                    if (Mathf.Abs(currentFilledAmount - m_targetFilledAmount) < m_marginError && m_nextFilledAmountValues.Count > 0)
                    {
                        currentFilledAmount = m_targetFilledAmount;
                        m_targetFilledAmount = m_nextFilledAmountValues[0];
                        m_nextFilledAmountValues.RemoveAt(0);
                        m_timerUnlock = isMap ? 0 : 0.6f;
                        // The reveal needs both a reported unlock and a dequeued target of zero or
                        // less.
                        if (m_objectUnlocked && m_targetFilledAmount <= 0)
                        {
                            OnCustomizationUnlockedUIAnimation();
                            m_objectUnlocked = false;
                        }
                        ShowUIStar();
                    }

                    // Filling waits for 0.8 s of unlock timer on the map, and in every case for
                    // the canvas to be fully opaque.
                    float timeToStartFilling = isMap ? 0.8f : 0.0f;
                    if (m_timerUnlock > timeToStartFilling && unlockCanvasGroup.alpha >= 1)
                    {
                        if (m_targetFilledAmount > currentFilledAmount) currentFilledAmount = m_targetFilledAmount;
                        // Eases from the displayed fill toward the target. For example, 0.8 toward
                        // 0.7 with fillingStep 0.2 gives 0.8 − 0.104·0.1 ≈ 0.7896. Steps happen
                        // per frame, and the fill only approaches the target, which is why the
                        // checks use m_marginError.
                        currentFilledAmount = Mathf.SmoothStep(filledImage.fillAmount, m_targetFilledAmount, fillingStep);
                        filledImage.fillAmount = currentFilledAmount;
                    }

                    // After this the flag is false, so the following frames take the fade-out
                    // branch below.
                    if (m_timerUnlock > timeToHide + 0.25f && Mathf.Abs(currentFilledAmount - m_targetFilledAmount) <= m_marginError)
                    {
                        ConsoleProDebug.LogToFilter("hiding", "NotImplemented");
                        currentFilledAmount = m_targetFilledAmount;
                        filledImage.fillAmount = currentFilledAmount;
                        m_playingUnlockedAnimation = false;
                    }
                }
            }
            else if (unlockCanvasGroup.gameObject.activeInHierarchy)
            {
                // Fades out at 1 alpha per second. HideAnimation then resets the fill state and
                // deactivates the canvas.
                unlockCanvasGroup.alpha -= Time.deltaTime;
                if (unlockCanvasGroup.alpha <= 0)
                {
                    HideAnimation();
                }
            }

            // Kept so the next frame can detect the start of a new animation.
            m_lastPlayingUnlockAnimation = m_playingUnlockedAnimation;
        }

        private void OnDestroy()
        {
            // Removes the handler from the static event so a destroyed controller is not called.
            PlayerCustomizationData.OnProductUnlocked -= OnProductUnlockedCallback;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Called once per collected star. It only queues a target and raises the flag; Update does
        /// the animating. With 4 stars and price 10 it queues 0.6. Zero stars give 1, which becomes
        /// 0; no element also gives 0. Update resets m_timerDelay only on the frame the flag rises,
        /// so a call during a running animation skips the show delay.
        /// </summary>
        public void PlayCoinAnimation()
        {
            SoundManager.PlaySound(coinTakenSound, false);

            // Show the UI
            m_playingUnlockedAnimation = true;
            m_timerUnlock = 0;

            // Calculate the next filled amounts
            float nextFilledAmount = 0;

            if (PlayerCustomizationData.Instance.currentElementToBuy != null)
            {
                nextFilledAmount = 1 - (ScoreManager.Stars / (float)PlayerCustomizationData.Instance.currentElementToBuy.price);
            }
            else
            {
                nextFilledAmount = 0.0f;
            }
            

            if (nextFilledAmount >= 1) nextFilledAmount = 0;
            m_nextFilledAmountValues.Add(nextFilledAmount);

            if (unlockedProductImage.sprite == null)
            {
                unlockedProductImage.gameObject.SetActive(false);

                if (nothingToUnlockImage)
                {
                    nothingToUnlockImage.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Takes the first inactive star; if all stars are in flight, none is shown. The star
        /// starts at the player's screen position via Camera.main. It spins once over 1 s and fades
        /// in over 0.5 s. After 0.25 s it moves toward Vectors.Zero, and after 0.5 s it shrinks to
        /// nothing. MakeScoreUpCanvasesDisappear returns it to the pool after 2.5 s.
        /// </summary>
        private void ShowUIStar()
        {
            if (unlockedProductImage.sprite == null)
                return;
            if (uiStarsParent != null && uiStars != null)
            {
                CanvasGroup currentStar = null;
                for (int i = 0; i < uiStars.Length; ++i)
                {
                    if (!uiStars[i].gameObject.activeInHierarchy)
                    {
                        currentStar = uiStars[i];
                        break;
                    }
                }

                if (currentStar != null)
                {
                    SoundManager.PlaySound(coinUIPlaySound, false);

                    Vector3 position = Camera.main.WorldToScreenPoint(PlayerController.Transform.position);
                    uiStarsParent.gameObject.SetActive(true);
                    currentStar.gameObject.SetActive(true);
                    currentStar.GetComponent<RectTransform>().position = position;
                    Tween.Launch(LeanTween.rotateAround(currentStar.gameObject, Vector3.forward, 360, 1.0f).setEaseInOutSine());
                    Tween.LaunchAlpha(currentStar, 1, 0.5f).setEaseInOutSine();
                    Tween.LaunchMove(currentStar.GetComponent<RectTransform>(), Vectors.Zero, 1, null).setDelay(0.25f).setEaseInOutSine();
                    Tween.LaunchScale(currentStar.gameObject, 0, 1.25f).setDelay(0.5f).setEaseOutSine();

                    StartCoroutine(MakeScoreUpCanvasesDisappear(currentStar));
                }
            }
        }

        /// <summary>
        /// Stops the animation, drops queued targets and snaps the fill to the current star count.
        /// Zero or fewer stars give 1, no element gives 0, and otherwise the fill is 1 −
        /// stars/price. Unlike Start, this uses the full star count.
        /// </summary>
        public void HideAnimation()
        {
            m_playingUnlockedAnimation = false;

            if (m_nextFilledAmountValues != null)
            {
                if (ScoreManager.Stars <= 0)
                    m_targetFilledAmount = 1;
                else if (PlayerCustomizationData.Instance.currentElementToBuy == null)
                    m_targetFilledAmount = 0;
                else
                    m_targetFilledAmount = 1 - (ScoreManager.Stars / (float)PlayerCustomizationData.Instance.currentElementToBuy.price);
                currentFilledAmount = m_targetFilledAmount;
                filledImage.fillAmount = currentFilledAmount;
                m_nextFilledAmountValues.Clear();
                unlockCanvasGroup.alpha = 0;
                unlockCanvasGroup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Saves the sprite still shown as the current product as the last unlocked one;
        /// ProductUnlockedAnimationComplete later replaces it with the next element's image. The
        /// tween scales unlockedProductImage from zero to one after productUnlockedAnimDelay, with
        /// one ping-pong loop. Its start callback schedules hiding the gauge, and its complete
        /// callback loads the next image. The sound plays 0.1 s after the tween delay.
        /// </summary>
        private void OnCustomizationUnlockedUIAnimation()
        {
            if (nothingToUnlockImage)
            {
                nothingToUnlockImage.gameObject.SetActive(false);
            }

            PlayerCustomizationData.Instance.LastProductUnlockedSprite = imageCurrentProductToUnlock.sprite;

            if (isMap && blueCache && PlayerCustomizationData.Instance.LastProductUnlockedSprite == null)
            {
                blueCache.gameObject.SetActive(false);
            }
            else if (blueCache != null)
            {
                blueCache.gameObject.SetActive(true);
            }

            unlockedProductImage.sprite = PlayerCustomizationData.Instance.LastProductUnlockedSprite;

            SetPaintshopLastProductBoughtSprite();

            if (currentElementToBuy != null && unlockedProductImage.sprite != null)
            {
                SoundManager.PlaySoundWithDelay(productUnlockedAnimSound, productUnlockedAnimDelay + 0.1f, true);
                unlockedProductImage.transform.localScale = Vectors.Zero;
                unlockedProductImage.gameObject.SetActive(true);
                LeanTween.scale(unlockedProductImage.gameObject, Vectors.One, 0.75f).
                    setOnStart(ProductUnlockedAnimationStarted).
                    setOnComplete(ProductUnlockedAnimationComplete).
                    setDelay(productUnlockedAnimDelay).setLoopPingPong(1);
            }
            else
            {
                unlockedProductImage.gameObject.SetActive(false);
                if (nothingToUnlockImage)
                {
                    nothingToUnlockImage.gameObject.SetActive(true);
                }
            }
        }

        private void ProductUnlockedAnimationStarted()
        {
            StartCoroutine(HideUIDuringUnlockedAnimation());
        }

        /// <summary>
        /// By now currentElementToBuy holds the element passed to OnProductUnlockedCallback, so its
        /// image takes the product slot.
        /// </summary>
        private void ProductUnlockedAnimationComplete()
        {
            if (currentElementToBuy != null)
            {
                Debug.Log("ASSIGNING NEW SPRITE");
                currentElementToBuy.AssignUIImage(imageCurrentProductToUnlock);
                imageCurrentProductToUnlock.gameObject.SetActive(true);
            }
            else if (isMap)
            {
               imageCurrentProductToUnlock.sprite = null;
               imageCurrentProductToUnlock.gameObject.SetActive(false);
            }

            unlockedProductImage.sprite = null;
            filledImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Skipped unless both references are assigned. The thumbnail and its container are shown
        /// only when a last unlocked sprite exists.
        /// </summary>
        private void SetPaintshopLastProductBoughtSprite()
        {
            if (paintshopMenuLastProductBoughtImage != null && paintshopMenuLastProductBoughtRectTransform != null)
            {
                paintshopMenuLastProductBoughtImage.sprite = PlayerCustomizationData.Instance.LastProductUnlockedSprite;
                paintshopMenuLastProductBoughtRectTransform.gameObject.SetActive(PlayerCustomizationData.Instance.LastProductUnlockedSprite != null);
                paintshopMenuLastProductBoughtImage.gameObject.SetActive(PlayerCustomizationData.Instance.LastProductUnlockedSprite != null);
                paintshopMenuLastProductBoughtImage.preserveAspect = true;
            }
        }

        /// <summary>
        /// Subscribed in Start. The element received becomes currentElementToBuy, and a null
        /// element clears the product image. Only a flag is set here; Update starts the reveal when
        /// a dequeued target reaches zero.
        /// </summary>
        private void OnProductUnlockedCallback(PlayerCustomizationElement newElement)
        {
            if (newElement != null)
            {
                Debug.Log("New element: "+ newElement.name);
            }

            currentElementToBuy = newElement;
            if (currentElementToBuy == null)
            {
                imageCurrentProductToUnlock.sprite = null;
                imageCurrentProductToUnlock.gameObject.SetActive(false);
                if (!isMap) nothingToUnlockImage.gameObject.SetActive(true);
            }
            m_objectUnlocked = true;
        }

        /// <summary>
        /// After 2.5 s, deactivates the star and resets its alpha, scale and rotation so ShowUIStar
        /// can reuse it.
        /// </summary>
        System.Collections.IEnumerator MakeScoreUpCanvasesDisappear(CanvasGroup currentStar)
        {
            if (currentStar != null)
            {
                yield return waitTwoSeconds;
                currentStar.gameObject.SetActive(false);
                currentStar.alpha = 0;
                currentStar.transform.localScale = Vectors.One;
                currentStar.transform.rotation = Quaternions.Identity;
            }
        }
        #endregion

        /// <summary>
        /// Started when the reveal tween begins. On the map it hides the fill after 0.75 s.
        /// Elsewhere each wait is 0.25 s, so the fill hides at 0.5 s, and the product image hides
        /// and HideAnimation runs at 0.75 s.
        /// </summary>
        private System.Collections.IEnumerator HideUIDuringUnlockedAnimation()
        {
            if (isMap)
            {
                yield return waitForHidingTime;
                filledImage.gameObject.SetActive(false);
            }
            else
            {
                yield return waitForHidingTime;
                yield return waitForHidingTime;
                filledImage.gameObject.SetActive(false);
                yield return waitForHidingTime;
            }

            imageCurrentProductToUnlock.gameObject.SetActive(false);

            HideAnimation();
        }
    }
}
