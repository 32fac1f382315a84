using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ELLEDEX;

/// <summary>
/// Contains methods and properties used to easily control the Popup panel.
/// </summary>
[System.Serializable]
public class PopupPanelTools
{
    //The waiting mango panel is opened and will be on the screen?
    public bool WaitingMangoOnScreen;

    //The verification panel is opened and on top of the messaging one
    public bool inLikePanel = false;

    public float alphaTweenTime = 0.2f;

    //The panel is opened and any action on it is done
    bool panelOpened;

	//The action to do when the panel is closed
	public UnityAction onLikePanelClosedAction = null;

	//The sprites on the popup atlas
	private Sprite[] sprites;

	//The atlas of the panel sprites
	const string ap = "atlas_pop_up_";

    //The popup panel
    public PopupPanel PopupPanel
    {
        get
        {
            if (UIManager.Instance)
            {
                return UIManager.Instance.PopupPanel;
            }

            return null;
        }
    }

	//When closing the panel, should we use the calculator?
	bool m_likeUseCalculator;
	//Called when clicking on the Good Feedback Button
	UnityAction onGoodFeedbackActionForLike;
	//Called when clicking on the Bad Feedback Button
	UnityAction onBadFeedbackActionForLike;


	//Called when the mango waiting panel closes
	UnityAction waitingMangoClosedCallback = null;

    public static System.Action AfterInitCallback { get; set; }

    /// <summary>
	/// Starts the popup panel and everything involving it
	/// </summary>
	public void Init()
	{
        panelOpened = true;
	}

    /// <summary>
	/// Opens the popup panel and manages its components (text, images)
	/// </summary>
	/// <param name="showTopStars">If set to <c>true</c> the top right stars will be shown.</param>
	/// <param name="enableClose">If set to <c>true</c> the close buttons are enabled after a second.</param>
	/// <param name="playPositiveSound">If set to <c>true</c> the positive opening sound is played, otherwise the negative one.</param>
	public void OpenPanel(bool showTopStars, bool enableClose = true, bool playPositiveSound = true)
	{
		panelOpened = true;

		// Showing the panel goes through the PopupPanel property, which returns null when no
		// UIManager instance exists, so this method requires one.
		PopupPanel.background.gameObject.SetActive(true);
		PopupPanel.parentCanvas.gameObject.SetActive(true);
		PopupPanel.positionCanvas.gameObject.SetActive(true);

		// Cancels a pending re-enable of scene colliders so they stay off for as long as this
		// popup is open.
		PopupPanel.CancelInvoke("AllowSceneColliders");
		UIManager.Instance.allowSceneColliders = false;

        if(SoundManager.Settings != null)
        {
            if(playPositiveSound)
            {
                SoundManager.Settings.PlayOpenPositivePopupSound();
            }
            else 
            {
                SoundManager.Settings.PlayOpenNegativePopupSound();
            }
        }

		PopupPanel.ShowTitleStars(showTopStars);

        if(PopupPanel.backgroundSizer != null)
        {
            PopupPanel.backgroundSizer.UpdateHeight();
        }

        // Hides and disables the close buttons first. Only the enableClose path shows them again.
        SetCloseButtonsInteractable(false);

        // Fade
		if ( PopupPanel.canvasGroup )
		{
			// Alpha is reset to 0 so the fade always starts from transparent, even if a previous
			// fade was cut short.
			PopupPanel.canvasGroup.alpha = 0.0F;
			PopupPanel.canvasGroup.DOFade(1.0F, alphaTweenTime).SetDelay(0.05f).SetEase(Ease.InOutSine);
		}

		// When enableClose is false the close buttons stay hidden and the popup can only be left
		// through its own action button.
		if (enableClose) {
			PopupPanel.StartCoroutine(EnableClosingAfter1Second());
		}
		else {
			SetCloseButtonsInteractable(false);
		}
	}

	public void ClosePopup()
	{
		UIManager.PopupTools.PopupPanel.ClosePopup();
	}

	/// <summary>
	/// Opens a special popup panel waiting for eggs to hatch
	/// </summary>
	/// <param name="useBackground">If set to <c>true</c> the panel background is shown.</param>
	public void OpenWaitingMango( bool useBackground = true )
	{
		WaitingMangoOnScreen = true;
		if(PopupPanel == null)
		{
			return;
		}

		// The main panel is closed first so no submenu stays visible under the waiting animation.
		CloseMainPanel();
		PopupPanel.waitingMango.GetComponent<RectTransform>().localScale = Constants.Vectors.One;
		CanvasGroup waitingMangoGroup = PopupPanel.waitingMango.GetComponent<CanvasGroup>();
		waitingMangoGroup.alpha = 0.0F;

        SetCloseButtonsInteractable(false);

        if(useBackground)
        {
            PopupPanel.background.gameObject.SetActive(true);
        }
        // Only the background is kept. The position canvas holding the normal submenus is hidden.
        PopupPanel.positionCanvas.gameObject.SetActive(false);
		PopupPanel.gameObject.SetActive(true);

        PopupPanel.waitingMango.gameObject.SetActive(true);
		PopupPanel.ShowTitleStars( false );

		// Fade
		waitingMangoGroup.DOFade(1.0F, PopupPanel.tweenTime).SetDelay(0.05f).SetEase(Ease.InOutSine);

        PopupPanel.waitingMango.transform.localScale = Constants.Vectors.One;
		// The pulse loops forever (-1) between scale 1 and 1.25. OnWaitingMangoClosed kills it
		// with DOKill.
		PopupPanel.waitingMango.transform.DOScale(Constants.Vectors.One * 1.25f, PopupPanel.tweenTime).SetDelay(0.05f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// Closes the special panel waiting for eggs to hatch
	/// </summary>
	public void CloseWaitingMango( UnityAction callbackAction = null )
	{
        SetCloseButtonsInteractable(true);
		this.WaitingMangoOnScreen = false;
		waitingMangoClosedCallback = callbackAction;
		// The fade-out lasts twice tweenTime. The teardown runs only on completion, so the
		// animation stays active until then.
		PopupPanel.waitingMango.GetComponent<CanvasGroup>().DOFade(0F, PopupPanel.tweenTime * 2).SetDelay(0.05f).SetEase(Ease.InOutSine).OnComplete(OnWaitingMangoClosed);
	}

	/// <summary>
	/// The callback runs once and is cleared, after the animation is hidden and the popup closes,
	/// so a popup it opens stays.
	/// </summary>
	void OnWaitingMangoClosed()
	{
		PopupPanel.waitingMango.transform.DOKill();
        PopupPanel.waitingMango.gameObject.SetActive(false);
        CloseMainPanel();
        // Also re-enables the cancel buttons and hides the parent canvas, which CloseMainPanel
        // skips when the panel is already flagged closed.
        ClosePanelStatic();

		if(waitingMangoClosedCallback != null)
		{
			waitingMangoClosedCallback();
			waitingMangoClosedCallback = null;
		}
    }

    /// <summary>
    /// Panel informing that coin pack was bought
    /// </summary>
    public void OpenProductBoughtPanel( )
    {
        // Each panel opener first resets the popup through CloseMainPanel so submenus from the
        // previous popup are hidden.
        CloseMainPanel();
        PopupPanel.SetTitleInfo("LIKE-2TITLE");

        //Set new values (here by default)
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.HappyCarl, true, "IAP-SUCCESSMES", "CAT-OK", PopupPanel.ClosePopup);

        //Open the panel
        OpenPanel(true, true, true);
    }

    /// <summary>
	/// Panel informing that coin pack was not bought for some error
	/// </summary>
	public void OpenProductNotBoughtPanel( )
    {
        CloseMainPanel();
        //Panel info
        PopupPanel.SetTitleInfo("IAP-ERRORTITLE");

        // Negative notices pass false for playPositiveSound, which plays the negative opening
        // sound, and show no title stars.
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl, false, "IAP-ERRORMES", "CAT-OK", PopupPanel.ClosePopupWithoutAction);

        OpenPanel(false, true, false);
    }

    /// <summary>
    /// Panel informing that purchases were restored
    /// </summary>
    public void OpenProductRecuperated( )
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("IAP-SUCCESSTITLE2");

        //Set new values (here by default)
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.HappyCarl, false, "IAP-RESUCCESS", "CAT-OK", PopupPanel.ClosePopupWithoutAction);

        //Open the panel
        OpenPanel(true, true, true);
    }

    /// <summary>
	/// Panel informing that purchases were not restored for some error
	/// </summary>
	public void OpenProductNotRecuperated( )
    {
        CloseMainPanel();
        //Panel info
        PopupPanel.SetTitleInfo("IAP-ERRORTITLE");

        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl, false, "IAP-ERROR", "CAT-OK", PopupPanel.ClosePopupWithoutAction);

        OpenPanel(false, true, false);
    }

    /// <summary>
	/// Open panel asking to write a feedback review on the store
	/// </summary>
	public void OpenRateUsPanel()
	{
		OpenLikePanel(false);
	}

    public void OpenLikePanel()
    {
        UIManager.PopupTools.OpenLikePanel(false);
    }

	/// <summary>
	/// This method has no body, so calling it has no effect.
	/// </summary>
	public void OpenNotificationPanel( Sprite[] sprites, string[] localizationKeys, UnityAction onCheckAction)
	{

	}

	/// <summary>
	/// Opens the panel asking to provide feedback in the form of clicking stars
	/// </summary>
	public void OpenLikePanel( bool useCalculator = true, UnityAction onGoodFeedbackAction = null, UnityAction onBadFeedbackAction = null)
	{
		CloseMainPanel();
		GAManager.LogForParentsClick("like");
		// Go back to parents screen when the panel closes
		onLikePanelClosedAction = () =>
		{
			GAManager.SetCurrentScreen(ScreenType.for_parents_screen);
		};

		m_likeUseCalculator = useCalculator;
		// The feedback actions are one-shot: each is cleared after it runs.
		onGoodFeedbackActionForLike = onGoodFeedbackAction;
		onBadFeedbackActionForLike = onBadFeedbackAction;

		inLikePanel = true;

		GAManager.LogStartEvent("like", true, true);
		GAManager.SetCurrentScreen(ScreenType.like_screen);

		// If the like panel uses the calculator, restore the scene screen when the calculator closes
		if (useCalculator) {
			// The close-calculator action is shared. Setting it here replaces any action stored
			// earlier.
			UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(GAManager.SetCurrentScreenSameAsSceneScreen);
		}

		PopupPanel.SetTitleInfo("LIKE-1");

		PopupPanel.titleInfo.animationsParent.gameObject.SetActive(true);
		PopupPanel.titleInfo.birdAnimation.gameObject.SetActive(true);
		PopupPanel.titleInfo.birdAnimation.PlayAfterTime(0.5f);

        PopupPanel.SetRateUsPanel(OnGoodFeedbackClicked, OnBadFeedbackClicked);

        OpenPanel(false, true, true);
	}

	void OnGoodFeedbackClicked()
	{
		GAManager.LogLikeEvent("click_goodfeedback");
		// Reported before the store link closes the popup, which ends the like panel.
		OnRateUsPanelClosed();
		WriteGoodFeedbackInStore(m_likeUseCalculator);
		PopupPanel.rateUsPanel.goodFeedbackButton.GetComponent<RectTransform>().localScale = Constants.Vectors.One;

		if(onGoodFeedbackActionForLike != null)
		{
			onGoodFeedbackActionForLike();
			onGoodFeedbackActionForLike = null;
		}
	}

	void OnBadFeedbackClicked()
	{
		GAManager.LogLikeEvent("click_badfeedback");
		OnRateUsPanelClosed();
		WriteBadFeedback(m_likeUseCalculator);

		if(onBadFeedbackActionForLike != null)
		{
			onBadFeedbackActionForLike();
			onBadFeedbackActionForLike = null;
		}
	}

	public void OnRateUsPanelClosed()
	{
		// This guard keeps the return event and the closed action from firing twice for one like
		// panel.
		if(!inLikePanel)
		{
			return;
		}

		GAManager.LogReturnEvent("like", true, true);
		inLikePanel = false;

		if (UIManager.PopupTools.onLikePanelClosedAction != null) {
			UIManager.PopupTools.onLikePanelClosedAction();
			UIManager.PopupTools.onLikePanelClosedAction = null;
		}
	}

	/// <summary>
	/// Opens the panel asking the user to update
	/// </summary>
	public void OpenUpdateMandatoryPanel()
	{
		CloseMainPanel();
		PopupPanel.SetTitleInfo("UPDATE-TITLE");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.Lapin, true, "UPDATE-PLEASE", "UPDATE_MESSAGE-CTA", () => 
        {
            UIManager.WriteGoodFeedback(true);
        });

		// enableClose is false, so the cancel buttons stay hidden. The CTA button is the only way
		// out.
		OpenPanel( true, false, false);
	}



    public void OpenGetNotificationsPanel()
	{
		CloseMainPanel();
		PopupPanel.SetTitleInfo("TEMP - NOTIFICATIONS");

		PopupPanel.titleInfo.animationsParent.gameObject.SetActive(true);
		PopupPanel.titleInfo.taupeAnimation.gameObject.SetActive(true);
		PopupPanel.titleInfo.taupeAnimation.PlayAfterTime(1f);

		// "TEMP" keys are passed straight to SetTitleInfo and SetYesNoPanel.
		PopupPanel.SetYesNoPanel("TEMP - Text goes here", "CAT-YES", "CAT-NO", UIManager.AskForNotifications, PopupPanel.ClosePopupWithoutAction);

		OpenPanel( false, true, true);
	}

	//Is the popup on?
	public bool PopupOnScreen()
	{
		return panelOpened;
	}

	/// <summary>
	/// Opens the panel informing that no internet is available
	/// </summary>
	/// <param name="onPanelClose">On panel close.</param>
	public void OpenNoInternetPanel( UnityAction onPanelClose = null)
	{
		CloseMainPanel();
		PopupPanel.SetTitleInfo("LIKE-3TITLE");

		PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.NoWifi, false, "IAP-INTERNET", "CAT-OK", PopupPanel.ClosePopupWithoutAction);
		// Stored after SetImagePlusTextPanel, so the close action passed here is the one in place
		// when the panel opens.
		PopupPanel.OnPanelCloseAction = onPanelClose;

		OpenPanel(false, true, false);
	}

	/// <summary>
	/// When an unexpected error occurs, open a panel informing that the player can
	/// wait until the problem is solved
	/// </summary>
	public void OpenErrorPanel( string logMessage = "", UnityEngine.Object context = null, UnityAction onPanelClose = null)
	{
		CloseMainPanel();
		PopupPanel.SetTitleInfo("IAP-ERRORTITLE");

        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl, false, "CAT-Wrong", "CAT-OK", PopupPanel.ClosePopupWithoutAction);
		PopupPanel.OnPanelCloseAction = onPanelClose;
		OpenPanel(false, true, false);

		// The log is written only for a non-empty message. The panel opens either way.
		if(!string.IsNullOrEmpty(logMessage))
		{
			Debug.Log(logMessage, context);
		}
	}

	/// <summary>
	/// Opens the panel asking user to update
	/// </summary>
	public void OpenGetNewVersionPanel()
	{
		CloseMainPanel();
		//Panel info
		PopupPanel.SetTitleInfo("UPDATE-TITLE-MANDATORY");

        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.Lapin, true, "UPDATE-PLEASE", "CAT-DOWNLOAD", OnGetNewVersionButtonClicked);

		// No close buttons are enabled, so this panel can only be left through the download
		// button.
		OpenPanel( false, false, false);
	}

	void OnGetNewVersionButtonClicked()
	{
		CloseMainPanel();
		// After the store flow's calculator closes, the panel comes back 2 seconds later. This
		// keeps the new-version prompt returning.
		UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(() =>
		{
            UIManager.Instance.StartCoroutine(UIManager.PopupTools.OpenGetNewVersionCR());
		});
        WriteGoodFeedbackInStore(true );
	}

	IEnumerator OpenGetNewVersionCR()
	{
		yield return new WaitForSeconds(2.0f);
		OpenGetNewVersionPanel();
	}

	/// <summary>
	/// Closes the panel by calling the popup controller script
	/// </summary>
	public void CloseMainPanel( bool force = false)
	{
		// Without force, a second close is a no-op. force runs the teardown even when the flag is
		// already false.
		if(!force && !panelOpened)
		{
			return;
		}

		// The flags are cleared before the null check, so they reset even when no panel exists.
		panelOpened = false;
		inLikePanel = false;

        if (PopupPanel == null || UIManager.Instance.PopupPanel == null)
        {
            return;
        }

		PopupPanel.panelOpen = false;
		// UIManager hides the popup root at start; every opener comes through here before it
		// fills a submenu, so the root is shown again first.
		PopupPanel.gameObject.SetActive(true);

		CloseAllMenus();
        SetCloseButtonsInteractable(true);

		for( int i = 0; i < PopupPanel.zoomingPanels.Length; i++)
		{
			// Zooming panels are collapsed to scale 0, presumably so their opening tweens start
			// from nothing.
			PopupPanel.zoomingPanels[i].localScale = Constants.Vectors.Zero;
		}

		PopupPanel.parentCanvas.gameObject.SetActive(false);
		PopupPanel.positionCanvas.anchoredPosition = new Vector3(0F,0F,0F);
	}

	/// <summary>
	/// Closes the panel calling the popup controller script, but it is static
	/// </summary>
    public static void ClosePanelStatic(UnityAction callbackAction = null)
    {
		// This method leaves panelOpened untouched. Callers that track the flag must also call
		// CloseMainPanel.
		UIManager.Instance.PopupPanel.panelOpen = false;
		CloseAllMenus();
		for( int i = 0; i < UIManager.Instance.PopupPanel.cancelButtons.Length; i++)
		{
			// Cancel buttons become interactable again but are not reactivated. Hidden buttons
			// stay hidden.
			UIManager.Instance.PopupPanel.cancelButtons[i].interactable = true;
		}

		UIManager.Instance.PopupPanel.parentCanvas.gameObject.SetActive(false);
        if(callbackAction != null)
         callbackAction();
	}

	public static void CloseAllMenus()
	{
		// Every submenu is hidden so the next opener only has to enable the one it needs.
		UIManager.Instance.PopupPanel.titleInfo.animationsParent.gameObject.SetActive(false);
		UIManager.Instance.PopupPanel.imagePlusTextPanel.panel.SetActive(false);
		UIManager.Instance.PopupPanel.yesNoPanel.panel.SetActive(false);
		UIManager.Instance.PopupPanel.rateUsPanel.panel.SetActive(false);
		UIManager.Instance.PopupPanel.imagesPanel.panel.SetActive(false);

		UIManager.Instance.PopupPanel.positionCanvas.anchoredPosition = new Vector3(0F,0F,0F);
	}

	/// <summary>
	/// Shows the close buttons and makes them usable 1 second after the panel is opened
	/// </summary>
	IEnumerator EnableClosingAfter1Second()
	{
		for( int i = 0; i < PopupPanel.cancelButtons.Length; i++)
		{
			// The buttons become visible at once but stay non-interactable for the first second,
			// which stops an instant accidental close.
			PopupPanel.cancelButtons[i].gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(1.0f);
		EnableClosePanel();
	}

	/// <summary>
	/// A player has clicked on the "like app" popup later button
	/// </summary>
	void LikePanelOnLaterButtonClick()
	{		
		PopupPanel.ClosePopupWithoutAction();

		// Analytics
		GAManager.LogLikeEvent("click_later");
	}

	/// <summary>
	/// Writes a good feedback in the store review
	/// </summary>	
	void WriteGoodFeedbackInStore( bool useCalculator)
	{
		CloseMainPanel();
		UIManager.WriteGoodFeedback( useCalculator);
	}

	/// <summary>
	/// Writes a bad feedback
	/// </summary>	
	void WriteBadFeedback( bool useCalculator)
	{
		Debug.Log("bad feedback");
		CloseMainPanel();
		UIManager.WriteBadFeedback(useCalculator);
	}

	Sprite GetSpriteFromPopupAtlas(int index)
	{
		// The index is not range-checked against the sprites array.
		return sprites[index];
	}

	void EnableClosePanel()
	{
        SetCloseButtonsInteractable(true);
	}

    void SetCloseButtonsInteractable(bool interactable)
    {
        // Passing false both disables and hides the buttons. Passing true only enables them and
        // does not show them.
        for( int i = 0; i < PopupPanel.cancelButtons.Length; i++)
        {
            PopupPanel.cancelButtons[i].interactable = interactable;
            if(!interactable)
            {
                PopupPanel.cancelButtons[i].gameObject.SetActive(false);
            }
        }
    }
}
