/*
 * Wires the parents-area buttons to their actions when the panel starts. Each button array gets
 * one listener per button. Most handlers log a click to GAManager, then pass the request to
 * UIManager or open a URL. The panel open and close overrides tell analytics which screen is
 * current. Subclasses add their own setup in OnStart, which runs after the base listeners are
 * attached. The two flags let FacebookCR tell whether opening the Facebook app scheme sent the
 * game into the background.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Functions;

public class ForParentsBase : CanvasTools {

 
	[Header("References")]
    public Button[] restorePurchaseButtons;
    public Button[] facebookButtons;
    public Button[] writeReviewButtons;
    public Button[] contactButtons;
    public Button[] pritanexButtons;
    public Button[] privacyPolicyButtons;
    public Button[] youtubeButtons;
    public Button[] cctvButtons;

    const string facebookUrl = "ExampleStudioPage/";

    /// <summary>
    /// Set by OnApplicationPause only while a Facebook attempt is running; FacebookCR reads it and
    /// resets it.
    /// </summary>
    private bool leftApp = false;

    /// <summary>
    /// True only inside FacebookCR, so pauses at any other time never set leftApp.
    /// </summary>
    private bool leftViaFacebook = false;

    public override void OnAwake()
    {
        NotImplementedLogs.Log("THIS SHOULD GO IN FORPARENTSROADWORKS");
    }
    void Start()
    {


        // Facebook buttons call the handler that skips the connectivity check and go straight to
        // the web page.
        for (int i = 0; i < facebookButtons.Length; i++)
        {
            Button _currbutt = facebookButtons[i];

            _currbutt.onClick.AddListener(OpenFacebookPageWithoutCheckingInternet);
        }

        for (int i = 0; i < writeReviewButtons.Length; i++)
        {
            Button _currbutt = writeReviewButtons[i];

            _currbutt.onClick.AddListener(OpenLikePanel);
        }


        for (int i = 0; i < contactButtons.Length; i++)
        {
            Button _currbutt = contactButtons[i];

            _currbutt.onClick.AddListener(SendEmail);
        }

        for (int i = 0; i < pritanexButtons.Length; i++)
        {
            Button _currbutt = pritanexButtons[i];

            _currbutt.onClick.AddListener(OpenPritanexWebpage);
        }

        

        for (int i = 0; i < privacyPolicyButtons.Length; i++)
        {
            Button _currbutt = privacyPolicyButtons[i];

            _currbutt.onClick.AddListener(OpenPrivacyPolicy);
        }

        for (int i = 0; i < restorePurchaseButtons.Length; i++)
        {
            Button _currbutt = restorePurchaseButtons[i];

            _currbutt.onClick.AddListener(RestorePurchases);
        }

        for (int i = 0; i < youtubeButtons.Length; i++)
        {
            Button _currbutt = youtubeButtons[i];

            _currbutt.onClick.AddListener(OpenYoutubeChannel);
        }

		for (int i = 0; i < cctvButtons.Length; i++)
		{
            Button _currbutt = cctvButtons[i];

            _currbutt.onClick.AddListener(LaunchCCTVOrOpenStore);
		}

        // The subclass hook runs after every base listener is attached, so a subclass can add
        // listeners of its own here.
        OnStart();
        SetSortingOrder();
    }



    /// <summary>
    /// The pause argument is not checked, so a pause or a resume during a Facebook attempt sets
    /// leftApp.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (leftViaFacebook)
        {
            leftApp = true;

        }
    }

    protected virtual void OnStart()
	{ }

    /// <summary>
    /// The base runs first, then the start event and the for_parents screen are logged and
    /// scrolling is turned on.
    /// </summary>
    protected override void OnPanelOpened()
    {
        base.OnPanelOpened();

		ELLEDEX.GAManager.LogStartEvent("forparents");
        ELLEDEX.GAManager.SetCurrentScreen(ScreenType.for_parents_screen);

		scrollRect.enabled = true;
    }

    protected override void OnPanelClosed()
    {
        base.OnPanelClosed();

        NotImplementedLogs.Log("ADD SOUND PLAY");

		// The return event is logged, and the current analytics screen goes back to the scene's
		// own screen.
		ELLEDEX.GAManager.LogReturnEvent("forparents");
        ELLEDEX.GAManager.SetCurrentScreenSameAsSceneScreen();
    }

    /// <summary>
    /// The UIManager handlers share one pattern: if UIManagerInstance() reports false, they return
    /// before anything is logged or opened.
    /// </summary>
    public virtual void OpenYoutubeChannel()
    {
        if(UIManagerInstance() == false)
        {
            return;
        }

        GAManager.LogForParentsClick("youtube");
        UIManager.OpenYoutube();
    }

    /// <summary>
    /// Opens the store URL directly, with no UIManager check and no analytics event.
    /// </summary>
    public virtual void LaunchCCTVOrOpenStore()
    {
        Application.OpenURL(Constants.Store.EvraLioTV);
    }

    /// <summary>
    /// Restoring is done entirely by the IAPManager singleton.
    /// </summary>
    public virtual void RestorePurchases()
    {
        Singleton<IAPManager>.Instance.RestorePurchases();

        NotImplementedLogs.Log("ADD GA MANAGER LOGS");
    }


    public virtual void OpenPrivacyPolicy()
    {
        if (UIManagerInstance() == false)
        {
            return;
        }

        GAManager.LogForParentsClick("privacypolicy");
        UIManager.OpenPrivacyPolicy();
    }

    public virtual void SendEmail()
    {
        if (UIManagerInstance() == false)
        {
            return;
        }

        GAManager.LogForParentsClick("contact");
        UIManager.SendEmail();
    }

    public virtual void OpenLikePanel()
    {
        if (UIManagerInstance() == false)
        {
            return;
        }

        GAManager.LogForParentsClick("like");

        // Plain assignment replaces any earlier close callback; on close it sets the analytics
        // screen back to for_parents.
        UIManager.PopupTools.onLikePanelClosedAction = delegate ()
        {
            GAManager.SetCurrentScreen(ScreenType.for_parents_screen);
        };
        UIManager.PopupTools.OpenLikePanel();
    }

    public virtual void OpenPritanexWebpage()
    {
        if (UIManagerInstance() == false)
        {
            return;
        }

        GAManager.LogForParentsClick("website");
        UIManager.OpenURL("https://studio.example/");
    }

    public void OpenFacebookCheckingInternet()
    {
        // Logging and opening are passed to GetOnlineConnection as a callback, so they happen
        // there, not here.
        WWWUtility.GetOnlineConnection(true, OpenFacebookIfConnection);
    }
    public virtual void OpenFacebookPageWithoutCheckingInternet()
    {
        OpenFacebookIfConnection();
    }

    void OpenFacebookIfConnection()
    {
        GAManager.LogForParentsClick("facebook");
        Application.OpenURL("https://www.facebook.com/ExampleStudioPage/");
    }


    IEnumerator FacebookCR()
    {
        leftViaFacebook = true;
        yield return new WaitForSeconds(.01f);
        Application.OpenURL("fb://" + facebookUrl);
        yield return new WaitForSeconds(.05f);

        if(leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudioPage/");
        }

        leftViaFacebook = false;
    }
}
