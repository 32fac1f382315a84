/*
 * Shows one game entry as a cell of a fancy scroll view. Given a GameSelectionCellDto, it loads
 * the entry's Spine skeleton, skin, planet and title sprites, tints them and chooses the
 * play-button sprite from whether the game is free or the user is subscribed, and whether its
 * content is local or cached. It also bobs a child rect on a sine wave and scrubs an Animator clip
 * by scroll position. The scroll view passes data in through OnSetVisible and UpdateContent, and
 * UpdateContent sets isSelected from the shared context; Update then reacts to changes of
 * isSelected by playing the selected or idle Spine animation. A play click runs a squash-and-jump
 * tween, then asks the game loader to download and load the scene or opens the full-version panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using static ELLEDEX.Constants;
using static ELLEDEX.UIManager;
using Spine.Unity;
using DG.Tweening;

namespace JALRITO
{
    /// <summary>
    /// Update also runs in the editor, but Start returns early there, so no listeners, tweens or
    /// loader registration are set up outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class GameSelectionScrollViewCell : FancyScrollViewCell<GameSelectionCellDto, GameSelectionScrollViewContext>
    {
        [Header("Data"), SerializeField]
        public GameSelectionCellDto data;

        [Header("Global References"), SerializeField]
        public Animator animator;

        [HideInInspector] public JALRITO.Managers.GameSelectionUICanvasJALRITO gameSelectionController;

        public Button button;
        public RectTransform worldRectTransform;
        public Image planet;
        public Image[] titleImages;

        [Header("Play Button References"), SerializeField]
        public Image playButtonImage;
        public Button[] playButtons;
        public Sprite playButtonSprite;
        public Sprite downloadButtonSprite;
        public Sprite lockedButtonSprite;
        public RuntimeAnimatorController defaultAnimatorRuntimeController;
        public RuntimeAnimatorController lockedAnimatorRuntimeController;

        //movement
        [Header("Movement Params")]
        public RectTransform movementRectTransform;
        public float sinFequency = 2;
        public float sinAmplitude = 20f;
        public float clickJumpForce = 3.5f;

        bool m_editorUpdated = false;

        [Header("Read Only")]

        [SerializeField] bool m_isDownloaded;
        [SerializeField] bool m_isLocal;
        /// <summary>
        /// True while the click tween runs; OnWorldAnimationFinished clears it and re-enables the
        /// play buttons.
        /// </summary>
        [SerializeField] bool m_blockAnimation;
        [SerializeField] SkeletonGraphic m_skeletonGraphic;
        public float skeletonAlpha;
        public bool isSelected;

        public bool IsDownloaded { get { return m_isDownloaded; } set { m_isDownloaded = value; } }
        public bool IsLocal { get { return m_isLocal; } set { m_isLocal = value; } }


        RectTransform m_animationParentRT;
        /// <summary>
        /// Hash of the "scroll" state that UpdatePosition scrubs.
        /// </summary>
        readonly int m_scrollTriggerHash = Animator.StringToHash("scroll"); 
        Sequence m_sequence = null;

        /// <summary>
        /// Delay for the next selected animation; PlaySpineSelectedAnimation sets it back to 0
        /// after each use.
        /// </summary>
        float m_timeToWaitToPlayAnimation = 0;
        /// <summary>
        /// Seconds since the first update, which stops growing at about 10; only the 3-second
        /// threshold is read.
        /// </summary>
        float m_startCounter = 0;
        GameSelectionScrollViewContext m_context;

        Vector3 m_startMovementLocalPos;
        Vector3 m_sinLocalPos;
        bool m_initialized;
        bool m_lastSelected;


        private void Start()
        {
            if (!Application.isPlaying)
                return;

            m_initialized = false;
            // Starting with the opposite of isSelected makes the first UpdateBehaviour see a
            // change and play either the selected or the idle animation.
            m_lastSelected = !isSelected;

            m_animationParentRT = button.GetComponent<RectTransform>();
            if (gameSelectionController == null)
                gameSelectionController = transform.root.GetComponent<JALRITO.Managers.GameSelectionUICanvasJALRITO>();
            m_skeletonGraphic = transform.GetComponentInChildren<SkeletonGraphic>(true);
            // Stretches the cell over its parent with no offset, so position comes only from the
            // parent and the scroll animator.
            RectTransform cellRT = transform as RectTransform;
            cellRT.anchorMax = Vector2.one;
            cellRT.anchorMin = Vector2.zero;
            cellRT.anchoredPosition3D = Vector3.zero;
            m_sinLocalPos = Vectors.Zero;
            // Puts the scroll clip at its start and freezes the animator before any scroll update
            // arrives.
            UpdatePosition(0);

            button.onClick.AddListener(OnPressedCell);
            for (int i = 0; i < playButtons.Length; i++)
            {
                playButtons[i].onClick.AddListener(OnPlayButtonClicked);
            }

            if (movementRectTransform)
            {
                m_startMovementLocalPos = movementRectTransform.localPosition; 
            }


            // Pulses the play button to 85% of its scale and back every 0.8 s, looping forever.
            playButtonImage.transform.DOScale(playButtonImage.transform.localScale * 0.85f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

            GameLoaderJALRITO.Instance.AddAppBundleName(data.AppBundleName);

            UpdateUIFeedback();
        }

        private void Update()
        {
            UpdateBehaviour();
        }

        public void UpdateBehaviour()
        {
            if (m_startCounter < 10)
                m_startCounter += Time.deltaTime;

            if (movementRectTransform && Application.isPlaying)
            {
                // The offset runs from 0 to sinAmplitude, never below the start position; with
                // amplitude 20 and frequency 2, y = 10 + 10·sin(2πt), which repeats every second.
                m_sinLocalPos.y = sinAmplitude/2 + Mathf.Sin(Mathf.PI * sinFequency * Time.time) * (sinAmplitude / 2);
                movementRectTransform.localPosition = m_startMovementLocalPos + m_sinLocalPos; 
            }

            // Acts only when isSelected changes; the selected cell becomes the last sibling so it
            // draws over its neighbours.
            if (m_lastSelected != isSelected)
            {
                if (isSelected)
                {
                    PlaySpineSelectedAnimation();
                    transform.SetAsLastSibling();
                }
                else
                {
                    PlaySpineIdleAnimation();
                }
                m_lastSelected = isSelected;
            }

        }

        public void ReloadUIColors()
        {
            AssignSpineAnimation(data);
            UpdateUIFeedback();
        }

        public void UpdateUIFeedback()
        {
            // Locked means not free and not subscribed; the same test picks the locked play
            // sprite.
            if (!data.IsFreeGame&& !Managers.IAPEvraLioWorld.IsSubscribed)
            {
                SetGameNotAvailableColors();
            }
            else
            {
                SetGameAvailableColors();
            }

            AssignPlayButtonSprite(true);
        }

        public void SetGameAvailableColors()
        {
            if (planet != null)
            {
                // Available state clears the green channel of the planet tint and the skeleton
                // colour, and restores the default animator controller.
                Color col = planet.color;
                col.g = 0;
                planet.color = col;

            }

            // Swaps the controller only when it differs, so repeated refreshes leave the current
            // one alone.
            if (animator && animator.runtimeAnimatorController != defaultAnimatorRuntimeController)
                animator.runtimeAnimatorController = defaultAnimatorRuntimeController;

            if (m_skeletonGraphic != null)
            {
                Color col = m_skeletonGraphic.color;
                col.g = 0;
                // The colour is read from the graphic but applied to the skeleton.
                m_skeletonGraphic.Skeleton.SetColor(col);
            }
        }

        public void SetGameNotAvailableColors()
        {
            if (planet != null)
            {
                // Locked state sets the green channel to 255 and switches to the locked animator
                // controller.
                Color col = planet.color;
                col.g = 255;
                planet.color = col;
            }


            if (animator && animator.runtimeAnimatorController != lockedAnimatorRuntimeController)
                animator.runtimeAnimatorController = lockedAnimatorRuntimeController;

            if (m_skeletonGraphic != null)
            {
                Color col = m_skeletonGraphic.color;
                col.g = 255;
                m_skeletonGraphic.Skeleton.SetColor(col);
            }
        }

        void PlaySpineIdleAnimation()
        {
            // With no idle animation name, the current track is left playing.
            if (!string.IsNullOrEmpty(data.idleAnimation))
                m_skeletonGraphic.AnimationState.SetAnimation(0, data.idleAnimation, true);
        }

        public void PlaySpineSelectedAnimation()
        {
             
            // In the first 3 seconds the selected animation waits 1.5 s. After that, a selection
            // that did not come from a drag uses the entry's click delay. A drag selection keeps
            // the stored delay, which is 0 after any earlier use, so it plays at once.
            if (m_startCounter < 3)
            {
                m_timeToWaitToPlayAnimation = 1.5f;
            }
            else if(!gameSelectionController.ScrollView.selectedFromDrag)
            {
                m_timeToWaitToPlayAnimation = data.delayAnimationTimeWhenClicked;
            }

            // The selected animation plays once on track 0, and the selected-idle loop is queued
            // to follow it.
            Spine.TrackEntry entry = m_skeletonGraphic.AnimationState.SetAnimation(0, data.selectedAnimation, false);
            entry.delay = m_timeToWaitToPlayAnimation;
            m_skeletonGraphic.AnimationState.AddAnimation(0, data.selectedIdleAnimation, true, 0);

            m_timeToWaitToPlayAnimation = 0;
        }

        public void OnPlayButtonClicked()
        {
            // Only the tween is guarded; the load or upsell step below runs on every click.
            if (!m_blockAnimation)
            {
                m_blockAnimation = true;

                for (int i = 0; i < playButtons.Length; i++)
                {
                    playButtons[i].interactable = false;
                }

                if (m_sequence != null && m_sequence.IsPlaying())
                {
                    m_sequence.Kill(false);
                }
                // With t = 0.33 the four scale steps last 0.33, 0.363, 0.231 and 0.165 s, about
                // 1.09 s in total. The jump of 0.66 s is inserted at time 0 and runs alongside.
                // Scales are multiples of the current x scale.
                float t = 0.33f;
                float defaultScale = worldRectTransform.localScale.x;

                m_sequence = DOTween.Sequence();
                m_sequence
                    .Append(worldRectTransform.DOScale(new Vector3(0.8f, 1.2f,1) * defaultScale, t).SetEase(Ease.InOutSine))
                    .Append(worldRectTransform.DOScale(new Vector3(1.2f, 0.8f, 1) * defaultScale, t * 1.1f).SetEase(Ease.InSine))
                    .Append(worldRectTransform.DOScale(new Vector3(0.9f, 1.1f, 1) * defaultScale, t * 0.7f).SetEase(Ease.InOutSine))
                    .Append(worldRectTransform.DOScale(Vectors.One * defaultScale, t / 2).SetEase(Ease.OutSine))
                    .AppendCallback(() => OnWorldAnimationFinished())
                    .Insert(0.0f, worldRectTransform.DOJump(worldRectTransform.position, clickJumpForce, 1, t * 2).SetEase(Ease.InOutSine));
            }


            // Playable when subscribed or free, the inverse of the locked test.
            if (Managers.IAPEvraLioWorld.IsSubscribed || data.IsFreeGame)
            {
               // The selected entry is stored on the game manager before the scene load starts.
               Managers.GameManagerJALRITO.Instance.selectedCellData = data;
                ConsoleProDebug.LogToFilter("started loading addressable scene " + data.SceneToLoadAddress, "Player");
               GameLoaderJALRITO.Instance.DownloadAndLoadScene(data.SceneToLoadAddress, data.AutoFadeOutSceneOnceLoaded, data.ExtraAssetFromOtherAddressable, IsDownloaded);
            }
            else
            {
                ELLEDEX.UIManager.GetFullVersionTools.Open(false, CanvasTween.fromBottom);
            }
        }

        private void AssignSpineAnimation(GameSelectionCellDto itemData)
        {
            if (m_skeletonGraphic == null)
                m_skeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
            // data is replaced even when there is no skeleton or skeleton asset.
            data = itemData;
            if (m_skeletonGraphic && itemData.SkeletonDataAsset)
            {
                m_skeletonGraphic.skeletonDataAsset = data.SkeletonDataAsset;
                // The skeleton is rebuilt from the new asset before the skin is looked up on it;
                // if the skin name is not found, the default skin stays.
                m_skeletonGraphic.Initialize(true);
                Spine.Skin skin = m_skeletonGraphic.Skeleton.data.FindSkin(data.skinName);
                if(skin != null)
                m_skeletonGraphic.Skeleton.SetSkin(skin);

                PlaySpineIdleAnimation();
            }
        }

        private void AssignPlanetAndTitleImage(GameSelectionCellDto itemData)
        {
            if (titleImages != null && titleImages.Length >= 1)
            {
                for (int i = 0; i < titleImages.Length; i++)
                {
                    // Every title image gets the same title sprite.
                    titleImages[i].sprite = itemData.TitleSprite;
                }
            }

            if (planet && itemData.WorldImage != null)
            {
                planet.sprite = itemData.WorldImage;
                // The planet's size and anchored offset come from the entry data.
                planet.GetComponent<RectTransform>().sizeDelta = itemData.PlanetSize;
                planet.GetComponent<RectTransform>().anchoredPosition = itemData.PlanetOffset;
            }

            UpdateUIFeedback();
        }

        private void AssignPlayButtonSprite(bool reloadIsDownloaded)
        {
            if (!data.IsFreeGame && !Managers.IAPEvraLioWorld.IsSubscribed)
            {
                playButtonImage.sprite = lockedButtonSprite;
            }
            else
            {
                // Recomputes the downloaded state on each refresh, so a download finished since
                // the last check shows the play sprite.
                IsDownloaded = data.IsLocalGame || GameLoaderJALRITO.Instance.FoundCachedDataForApp(data.AppBundleName);

                if (IsDownloaded && playButtonImage != null)
                {
                    playButtonImage.sprite = playButtonSprite;
                }
                else if (!IsDownloaded && downloadButtonSprite != null)
                {
                    playButtonImage.sprite = downloadButtonSprite;
                }
            }
        }

        private void OnWorldAnimationFinished()
        {
            m_blockAnimation = false;
            for (int i = 0; i < playButtons.Length; i++)
            {
                playButtons[i].interactable = true;
            }
        }

        /// <summary>
        /// Without a context, UpdateContent does not track selection and OnPressedCell does not
        /// report presses.
        /// </summary>
        public override void SetContext(GameSelectionScrollViewContext context)
        {
            m_context = context;
        }
        public override void OnSetVisible(GameSelectionCellDto itemData)
        {
            data = itemData;
            OnSetVisible();
        }

        /// <summary>
        /// The downloaded state is set first; AssignPlanetAndTitleImage ends in UpdateUIFeedback,
        /// which refreshes colours and the play sprite.
        /// </summary>
        public void OnSetVisible()
        {
            IsDownloaded = data.IsLocalGame || GameLoaderJALRITO.Instance.FoundCachedDataForApp(data.AppBundleName);
            AssignSpineAnimation(data);
            AssignPlanetAndTitleImage(data);
        }

        public override void UpdateContent(GameSelectionCellDto itemData)
        {
            if (m_context != null)
            {
                // The cell is selected when the context's index equals this cell's data index.
                isSelected = m_context.SelectedIndex == DataIndex;
            }

            UpdateCellData(itemData);

            // The init hook runs on the first content update only.
            if (!m_initialized)
            {
                InitCellData(itemData);
                m_initialized = true;

            }
        }

        public void InitCellData(GameSelectionCellDto itemData)
        {

        }

        public void UpdateCellData(GameSelectionCellDto itemData)
        {

        }

        public override void UpdatePosition(float position)
        {
            // The scroll position is used as normalized time in the "scroll" state, for example
            // 0.5 for its midpoint. Speed 0 holds that pose, so the clip follows scrolling only.
            animator.Play(m_scrollTriggerHash, -1, position);
            animator.speed = 0;
        }

        public void OnPressedCell()
        {
            ConsoleProDebug.LogToFilter("Clicked cell: " + data.AppName, "Player");
            // The cell is marked selected and given the click delay before the context reacts to
            // the press.
            isSelected = true;
            m_timeToWaitToPlayAnimation = data.delayAnimationTimeWhenClicked;
            if(m_context != null)
            {
                m_context.OnPressedCell(this);
            }
        }
    }
}
