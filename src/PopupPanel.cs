/*
 * Fills and shows one popup window made of sub-panels (a title header, image-plus-text, yes/no,
 * rate-us and an image carousel), with texts looked up by localization key and click callbacks
 * supplied by the caller. Each setter that wires a button clears that button's runtime listeners
 * before adding the new callback, so a reused popup never fires a callback from an earlier
 * showing. With two or more sprites, SetImagesPanel builds carousel pages and arms a timer that
 * Update uses to auto-advance the snap scroller. ClosePopup stops that timer and runs the stored
 * OnPanelCloseAction once before clearing it. ShowTitleStars plays a DOTween pop of the back
 * decoration and staggered jumping stars.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;

public class PopupPanel : MonoBehaviour
{
	[Header("References")]
	public RectTransform parentCanvas;
	/// <summary>
	/// Moved to a fixed anchored position each time ShowTitleStars shows the stars.
	/// </summary>
	public RectTransform positionCanvas;

	public CanvasGroup canvasGroup;
	public Button[] cancelButtons;
	public GameObject backCoolStuff;
	public GameObject frontCoolStuff;
	public Image waitingMango;
	public RawImage background;
	public RectTransform[] zoomingPanels;
	public UISetHeightDependingOnActivePanels backgroundSizer;
	public bool panelOpen;
	public PopupPanelTools popupPanelTools;

	[Header("Panels")]
	public TitleInfo titleInfo;
	public ImagePlusTextPanel imagePlusTextPanel;
	public YesNoPanel yesNoPanel;
	public RateUsPanel rateUsPanel;
	public ImagesPanel imagesPanel;

	/// <summary>
	/// One-shot callback: ClosePopup invokes it if set and then clears it, so the next popup does
	/// not inherit it.
	/// </summary>
	public UnityEngine.Events.UnityAction OnPanelCloseAction;

	[Header("Tools")]
	public float tweenTime = 0.8f;
	/// <summary>
	/// Seconds a carousel page stays idle before Update advances it; the count restarts on
	/// pointer-down, on every page change and after each advance.
	/// </summary>
	public float timeToGoToNextImage = 2.5f;

	float m_movingImagesTimer;
	/// <summary>
	/// Set true only by the multi-sprite branch of SetImagesPanel and set false by ClosePopup;
	/// Update does nothing while it is false.
	/// </summary>
	bool m_movingImagesPopup = false;

	/// <summary>
	/// The children of imagesParent are carousel pages and the children of topButtonsParent are
	/// page buttons, matched by index; each page button's first child holds the Image used as its
	/// selected marker.
	/// </summary>
	[System.Serializable]
	public class TitleInfo
	{
		public Text text;
		public RectTransform topOrange, bottomWhite;
		public RectTransform imagesGroup;
		public Transform imagesParent;
		public HorizontalScrollSnap imagesScrollSnap;
		public ScrollRect imagesScroller;
		public Transform topButtonsParent;
		public RectTransform animationsParent;
		public PopupBaseAnimation birdAnimation, taupeAnimation;
	}

	/// <summary>
	/// SetImagePlusTextPanel hides every child of animationsParent and then shows the one picked by
	/// PanelAnimation, so the picture objects are expected to live under that parent.
	/// </summary>
	[System.Serializable]
	public class ImagePlusTextPanel
	{
		public enum PanelAnimation { HappyCarl, Lapin, SadCarl, NoWifi }

		public GameObject panel;
		public RectTransform animationsParent;
		public Image carlHappyImage;
		public PopupBaseAnimation lapinAnimation, carlSadAnimation, wifiAnimation;
		public Text text;
		public Button longButton, shortButton;
		public PanelAnimation panelAnimation;
	}

	[System.Serializable]
	public class RateUsPanel
	{
		public GameObject panel;
		public Button goodFeedbackButton;
		public Text goodFeedbackTitle, goodFeedbackBody;
		public Button badFeedbackButton;
		public Text badFeedbackTitle, badFeedbackBody;
		public Button laterButton;
	}

	[System.Serializable]
	public class YesNoPanel
	{
		public GameObject panel;
		public Text text;
		public Button acceptButton, cancelButton;
	}

	/// <summary>
	/// buttonsGroup is shown only in multi-image mode; okButton and laterButton are rewired on
	/// every SetImagesPanel call.
	/// </summary>
	[System.Serializable]
	public class ImagesPanel
	{
		public GameObject panel;
		public RectTransform buttonsGroup;
		public Button imageButton, laterButton, okButton;
		public Sprite[] sprites;
	}

	void Awake()
	{
		// Listeners are added rather than replaced, and they call the parameterless overload, so a
		// cancel click closes with whatever OnPanelCloseAction is stored at that moment.
		for (int i = 0; i < cancelButtons.Length; i++)
			cancelButtons[i].onClick.AddListener(ClosePopup);

		PopupPanelTools.CloseAllMenus();

		panelOpen = false;
	}

	private void Update()
	{
		if (m_movingImagesPopup)
		{
			m_movingImagesTimer += Time.deltaTime;
			// While the user holds the pointer on the carousel the timer stays at zero, so no page
			// change starts in the middle of a drag.
			if (titleInfo.imagesScrollSnap.IsPointerDown) m_movingImagesTimer = 0;

			if (m_movingImagesTimer > timeToGoToNextImage)
			{
				// CurrentPage is zero-based: with 3 ChildObjects, page 1 leads to 2, and page 2
				// gives 3, which is reset to 0.
				int currentPage = titleInfo.imagesScrollSnap.CurrentPage + 1;
				// After the last page the carousel wraps back to the first one.
				if (currentPage >= titleInfo.imagesScrollSnap.ChildObjects.Length) currentPage = 0;

				titleInfo.imagesScrollSnap.GoToScreen(currentPage);
				m_movingImagesTimer = 0;
			}
		}
	}

	public void ClosePopup(UnityEngine.Events.UnityAction onPanelCloseAction)
	{
		// Clearing this first stops Update from moving a carousel that is closing.
		m_movingImagesPopup = false;

		if (ELLEDEX.UIManager.PopupTools.inLikePanel) ELLEDEX.UIManager.PopupTools.OnRateUsPanelClosed();

		// The stored action runs before ClosePanelStatic and is cleared right after it, so it
		// fires once per close.
		if (OnPanelCloseAction != null) OnPanelCloseAction();

		PopupPanelTools.ClosePanelStatic(onPanelCloseAction);
		OnPanelCloseAction = null;

		// The close sound plays only when a sound settings instance exists.
		if (ELLEDEX.SoundManager.Settings) ELLEDEX.SoundManager.Settings.PlayCloseMenuButtonSound();
	}

	public void ClosePopup()
	{
		ClosePopup(OnPanelCloseAction);
	}

	/// <summary>
	/// Null only changes what reaches ClosePanelStatic; a stored OnPanelCloseAction is still
	/// invoked and cleared by the overload above.
	/// </summary>
	public void ClosePopupWithoutAction()
	{
		ClosePopup(null);
	}

	/// <summary>
	/// Puts the header in plain-text mode and activates parentCanvas. SetImagesPanel later hides
	/// the text and shows imagesGroup, so calling this after it would hide the images again.
	/// </summary>
	public void SetTitleInfo(string textID)
    {
		titleInfo.text.text = LocalizedText(textID);
		titleInfo.bottomWhite.gameObject.SetActive(true);
		titleInfo.topOrange.gameObject.SetActive(true);
		titleInfo.topButtonsParent.gameObject.SetActive(false);
		titleInfo.imagesGroup.gameObject.SetActive(false);
		titleInfo.animationsParent.gameObject.SetActive(false);
		titleInfo.birdAnimation.gameObject.SetActive(false);
		titleInfo.taupeAnimation.gameObject.SetActive(false);
		titleInfo.text.gameObject.SetActive(true);
		parentCanvas.gameObject.SetActive(true);
	}

	public void SetImagePlusTextPanel(ImagePlusTextPanel.PanelAnimation animation, bool useLongButton, string bodyTextID, string buttonTextID, UnityEngine.Events.UnityAction onButtonClicked)
    {
		// Every animation child is hidden first, so a picture from a previous showing never stays
		// visible next to the new one.
		for (int i = 0; i < imagePlusTextPanel.animationsParent.childCount; i++)
			imagePlusTextPanel.animationsParent.GetChild(i).gameObject.SetActive(false);

		switch (animation)
		{
			case ImagePlusTextPanel.PanelAnimation.HappyCarl:
				imagePlusTextPanel.carlHappyImage.gameObject.SetActive(true);
				break;
			case ImagePlusTextPanel.PanelAnimation.Lapin:
				imagePlusTextPanel.lapinAnimation.gameObject.SetActive(true);
				// Lapin starts after 0.25 s and SadCarl after 0.5 s, while NoWifi plays at once
				// and HappyCarl is a still image.
				imagePlusTextPanel.lapinAnimation.PlayAfterTime(0.25f);
				break;
			case ImagePlusTextPanel.PanelAnimation.NoWifi:
				imagePlusTextPanel.wifiAnimation.gameObject.SetActive(true);
				imagePlusTextPanel.wifiAnimation.Play();
				break;
			case ImagePlusTextPanel.PanelAnimation.SadCarl:
				imagePlusTextPanel.carlSadAnimation.gameObject.SetActive(true);
				imagePlusTextPanel.carlSadAnimation.PlayAfterTime(0.5f);
				break;
		}

		imagePlusTextPanel.text.text = LocalizedText(bodyTextID);
		imagePlusTextPanel.panel.SetActive(true);
		// Exactly one of the two buttons is visible, chosen by useLongButton.
		imagePlusTextPanel.longButton.gameObject.SetActive(useLongButton);
		imagePlusTextPanel.shortButton.gameObject.SetActive(!useLongButton);

		if (useLongButton)
		{
			// The chosen button is cleared and given the new listener, while the other button is cleared.
			imagePlusTextPanel.longButton.onClick.RemoveAllListeners();
			imagePlusTextPanel.longButton.onClick.AddListener(onButtonClicked);
			imagePlusTextPanel.shortButton.onClick.RemoveAllListeners();
			// The label is the first Text found under the chosen button.
			imagePlusTextPanel.longButton.GetComponentInChildren<Text>().text = LocalizedText(buttonTextID);
		}
		else
		{
			imagePlusTextPanel.shortButton.onClick.RemoveAllListeners();
			imagePlusTextPanel.shortButton.onClick.AddListener(onButtonClicked);
			imagePlusTextPanel.longButton.onClick.RemoveAllListeners();
			imagePlusTextPanel.shortButton.GetComponentInChildren<Text>().text = LocalizedText(buttonTextID);
		}
    }

    /// <summary>
    /// Title and body keys are fixed here. The feedback callbacks are only attached, so any closing
    /// is left to them, while Later closes without passing an action on.
    /// </summary>
    public void SetRateUsPanel(UnityEngine.Events.UnityAction onGoodFeedbackClicked, UnityEngine.Events.UnityAction onBadFeedbackClicked)
    {
        rateUsPanel.goodFeedbackTitle.text = Polyglot.Localization.Get("LIKE-2TITLE");
        rateUsPanel.goodFeedbackBody.text = Polyglot.Localization.Get("LIKE-2");
        rateUsPanel.goodFeedbackButton.onClick.RemoveAllListeners();
        rateUsPanel.goodFeedbackButton.onClick.AddListener(onGoodFeedbackClicked);

        rateUsPanel.badFeedbackTitle.text = Polyglot.Localization.Get("LIKE-3TITLE");
        rateUsPanel.badFeedbackBody.text = Polyglot.Localization.Get("LIKE-3");
        rateUsPanel.badFeedbackButton.onClick.RemoveAllListeners();
        rateUsPanel.badFeedbackButton.onClick.AddListener(onBadFeedbackClicked);

        rateUsPanel.laterButton.onClick.RemoveAllListeners();
        rateUsPanel.laterButton.onClick.AddListener(ClosePopupWithoutAction);
        rateUsPanel.panel.SetActive(true);
    }

    public void SetYesNoPanel(string textID, string acceptTextID, string cancelTextID, UnityEngine.Events.UnityAction acceptAction, UnityEngine.Events.UnityAction cancelAction = null)
    {
		yesNoPanel.text.text = LocalizedText(textID);
		yesNoPanel.acceptButton.GetComponentInChildren<Text>().text = LocalizedText(acceptTextID);
		yesNoPanel.cancelButton.GetComponentInChildren<Text>().text = LocalizedText(cancelTextID);
		yesNoPanel.acceptButton.onClick.RemoveAllListeners();
		yesNoPanel.cancelButton.onClick.RemoveAllListeners();

		// A null action leaves that button with no listener added here, so clicking it runs
		// nothing from this panel.
		if (cancelAction != null)
			yesNoPanel.cancelButton.onClick.AddListener(cancelAction);

		if (acceptAction != null)
        	yesNoPanel.acceptButton.onClick.AddListener(acceptAction);

		yesNoPanel.panel.SetActive(true);
    }

    /// <summary>
    /// Returns false, without changing the UI, for a null or empty array or for a single null
    /// sprite, and true once the panel is shown. One sprite gives a clickable still image; two or
    /// more give an auto-advancing carousel.
    /// </summary>
    public bool SetImagesPanel(Sprite[] sprites, string[] LocalizationKeys, UnityEngine.Events.UnityAction onCheckItOutButtonClicked)
    {
		if (sprites == null || sprites.Length <= 0)
		{
			Debug.LogError("Sprites Missing!");
			return false;
		}

        if (sprites.Length == 1)
        {
            if (sprites[0] != null)
            {
				// Extra pages are only hidden, so a later multi-image call can reuse them.
				for (int i = 1; i < titleInfo.imagesParent.childCount; i++)
					titleInfo.imagesParent.GetChild(i).gameObject.SetActive(false);

				Transform imageObj = null;
				if (titleInfo.imagesParent.childCount >= 1)
					imageObj = titleInfo.imagesParent.GetChild(0);
				else
				{
					imageObj = new GameObject("Image_0").transform;
					imageObj.gameObject.AddComponent<Image>().preserveAspect = false;
					imageObj.SetParent(titleInfo.imagesParent);
					imageObj.SetAsLastSibling();
				}

				imageObj.GetComponent<Image>().sprite = sprites[0];
				// The single page is put back at the parent's anchor origin, wherever the carousel
				// last left it.
				imageObj.GetComponent<RectTransform>().anchoredPosition = ELLEDEX.Constants.Vectors.Zero;
				imageObj.gameObject.SetActive(true);

				// A Button is added on first use with no transition, so the whole image acts as
				// the check-it-out button.
				Button imageButton = imageObj.GetComponent<Button>();
				if (imageButton == null)
				{
					imageButton = imageObj.gameObject.AddComponent<Button>();
					imageButton.transition = Selectable.Transition.None;
				}

				imageButton.enabled = true;
				imageButton.onClick.RemoveAllListeners();
				imageButton.onClick.AddListener(onCheckItOutButtonClicked);

				titleInfo.imagesScroller.enabled = false;
				titleInfo.topOrange.gameObject.SetActive(false);
				titleInfo.bottomWhite.gameObject.SetActive(false);
				titleInfo.topButtonsParent.gameObject.SetActive(false);
				imagesPanel.buttonsGroup.gameObject.SetActive(false);
			}
            else return false;
        }
        else
        {
			// imagesParent needs at least one child here, since GetChild(0) is called without a
			// check. The button left by single-image mode is disabled so page 0 does not fire an
			// old callback.
			Button prevImageButton = titleInfo.imagesParent.GetChild(0).GetComponent<Button>();

			if (prevImageButton)
			{
				prevImageButton.enabled = false;
				prevImageButton.onClick.RemoveAllListeners();
			}

			for (int i = 0; i < sprites.Length; i++)
            {
                Transform imageObj = null;
                if (titleInfo.imagesParent.childCount > i)
                    imageObj = titleInfo.imagesParent.GetChild(i);
                else
                {
                    imageObj = new GameObject("Image_" + i).transform;
                    imageObj.gameObject.AddComponent<Image>();
                    imageObj.SetParent(titleInfo.imagesParent);
                    imageObj.SetAsLastSibling();
                    // Only newly created pages are registered with the snap through AddChild;
                    // reused pages are already its children.
                    titleInfo.imagesScrollSnap.AddChild(imageObj.gameObject);
                }

                imageObj.gameObject.SetActive(true);
                imageObj.GetComponent<Image>().sprite = sprites[i];

                // topButtonsParent must already have at least sprites.Length children, because
                // page buttons are never created here.
                imageObj = titleInfo.topButtonsParent.GetChild(i);
                imageObj.gameObject.SetActive(true);
                // The copy gives each lambda its own value; capturing i would send every button to
                // page sprites.Length once the loop has finished.
                int index = i;
                imageObj.GetComponent<Button>().onClick.RemoveAllListeners();
                imageObj.GetComponent<Button>().onClick.AddListener(() => { titleInfo.imagesScrollSnap.GoToScreen(index); });
				// Only the first marker starts opaque, matching the first page.
				imageObj.GetChild(0).gameObject.GetComponent<Image>().color = i == 0 ? ELLEDEX.Constants.Colors.White : ELLEDEX.Constants.Colors.Invisible;
            }

			// Runs from the end so the indexes stay valid. Detaching before Destroy drops
			// childCount at once, because Unity destroys the object only at the end of the frame.
			// With 5 pages and 3 sprites, pages 4 and 3 are removed and their page buttons hidden.
			for (int i = titleInfo.imagesParent.childCount - 1; i >= sprites.Length; i--)
			{
				Transform imageObj = titleInfo.imagesParent.GetChild(i);
				imageObj.SetParent(null, false);
                Destroy(imageObj.gameObject);
				imageObj = titleInfo.topButtonsParent.GetChild(i);
				imageObj.gameObject.SetActive(false);
			}

			titleInfo.imagesScroller.enabled = true;
			titleInfo.imagesScrollSnap.ChildObjects = null;
			titleInfo.imagesScrollSnap.Init();
			titleInfo.imagesScrollSnap.UpdateLayout();
			// Replacing the listener keeps repeated calls from stacking OnImagesPageChanged.
			titleInfo.imagesScrollSnap.OnSelectionPageChangedEvent.RemoveAllListeners();
			titleInfo.imagesScrollSnap.OnSelectionPageChangedEvent.AddListener(OnImagesPageChanged);

			imagesPanel.buttonsGroup.gameObject.SetActive(true);
			titleInfo.topButtonsParent.gameObject.SetActive(true);
			titleInfo.topOrange.gameObject.SetActive(true);
			titleInfo.bottomWhite.gameObject.SetActive(true);

			imagesPanel.okButton.onClick.RemoveAllListeners();
			imagesPanel.okButton.onClick.AddListener(onCheckItOutButtonClicked);

			m_movingImagesPopup = true;
			m_movingImagesTimer = 0;
        }

        titleInfo.text.gameObject.SetActive(false);
		titleInfo.imagesGroup.gameObject.SetActive(true);
		imagesPanel.laterButton.onClick.RemoveAllListeners();
		imagesPanel.laterButton.onClick.AddListener(ClosePopupWithoutAction);

		imagesPanel.panel.gameObject.SetActive(true);

		return true;
	}

	/// <summary>
	/// Fades the current page's marker to 1 and all others to 0 over 0.2 s, including markers of
	/// hidden page buttons. Resetting the timer makes a manual swipe wait a full interval before
	/// the next auto-advance.
	/// </summary>
	void OnImagesPageChanged(int currentPage)
	{
		Image image = null;
		m_movingImagesTimer = 0;

		for (int i = 0; i < titleInfo.topButtonsParent.childCount; i++)
		{
			image = titleInfo.topButtonsParent.GetChild(i).GetChild(0).GetComponent<Image>();
			if(i == currentPage) image.DOFade(1, 0.2f).SetEase(Ease.InOutSine);
            else image.DOFade(0, 0.2f).SetEase(Ease.InOutSine);
        }
	}

	public void ShowTitleStars(bool show)
	{
		backCoolStuff.SetActive(show);
		frontCoolStuff.SetActive(show);

		// Hiding returns before any tween is built.
		if (!show) return;

		float animWaitDelay = 0.25f;

		backCoolStuff.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One * 0.1f;
		positionCanvas.anchoredPosition = new Vector2(0, -45);

		Sequence seq = DOTween.Sequence();
		// The back decoration grows from 0.1 to 1.15, dips to 0.85, rises to 1.15 again and
		// settles at 1; the four steps last 0.75, 0.25, 0.25 and 0.17 s, with a 0.2 s delay set on
		// the first.
		seq.Append(backCoolStuff.transform.DOScale(ELLEDEX.Constants.Vectors.One * 1.15f, 0.75f).SetEase(Ease.InOutSine).SetDelay(0.2f));
		seq.Append(backCoolStuff.transform.DOScale(ELLEDEX.Constants.Vectors.One * 0.85f, 0.25f).SetEase(Ease.InOutSine));
		seq.Append(backCoolStuff.transform.DOScale(ELLEDEX.Constants.Vectors.One * 1.15f, 0.25f).SetEase(Ease.InOutSine));
		seq.Append(backCoolStuff.transform.DOScale(ELLEDEX.Constants.Vectors.One, 0.17f).SetEase(Ease.InOutSine));

		for (int i = 0; i < frontCoolStuff.transform.childCount; i++)
		{
			var star = frontCoolStuff.transform.GetChild(i).gameObject;
			// The star's z scale becomes its uniform target scale after it has been set to zero.
			var scaleZ = star.transform.localScale.z;
			star.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

			// Each star starts 0.2 s after the previous one, at 0.25, 0.45, 0.65 s and so on. It
			// jumps once to its own world position with a jump power of 140 over 2 s, while
			// turning 120 degrees over 1 s.
			seq.Insert(animWaitDelay, star.transform.DOJump(star.transform.position, 140, 1, 2).SetEase(Ease.InOutSine));
			seq.Insert(animWaitDelay, star.transform.DORotate(new Vector3(0, 0, 120), 1, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine));
			seq.Insert(animWaitDelay, star.transform.DOScale(ELLEDEX.Constants.Vectors.One * scaleZ, 2f).SetEase(Ease.OutElastic));
			animWaitDelay += 0.2f;
		};
	}

	/// <summary>
	/// Thin wrapper over Polyglot.Localization.Get; SetRateUsPanel calls Get directly with fixed
	/// keys.
	/// </summary>
	string LocalizedText(string id)
	{
		return Polyglot.Localization.Get(id);
	}
}
