/*
 * Turns its Button into a way to open the get-full-version canvas. It can also switch between a
 * subscribed and a not-subscribed layout according to IAPEvraLioWorld.IsSubscribed. The layout is
 * refreshed at Start and again on subscription events. OnDestroy removes the event handlers under
 * the same flag that added them.
 */
using UnityEngine;
using UnityEngine.UI;
using JALRITO.Managers;

[RequireComponent(typeof(Button))]
public class OpenGetFullVersion : MonoBehaviour {

    /// <summary>
    /// Passed to GetFullVersionTools.Open as its first argument to decide whether a calculator gate
    /// is used.
    /// </summary>
    public bool useCalculator = false;

    [Header("Subscription values")]
    public bool updateSubscriptionValues;
    public Button suscribeButton;
    public Image subscribeColoredImage;
    public GameObject notSubscribedPanel;
    public GameObject subscribedPanel;
    public Text subscribeText;

    void Start()
    {
        if(suscribeButton)
            suscribeButton.onClick.AddListener(this.OpenGetFullVersionPanel);

        // Handlers are removed in OnDestroy under this same flag, so it must not change after
        // Start for the add and remove calls to match.
        if (updateSubscriptionValues)
        {
            UpdateSubscriptionUI();
            IAPEvraLioWorld.OnSubscribed += UpdateSubscriptionUI;
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback += UpdateSubscriptionUI;
        }
    }

    void OnDestroy()
    {
        if (updateSubscriptionValues)
        {
            IAPEvraLioWorld.OnSubscribed -= UpdateSubscriptionUI;
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback -= UpdateSubscriptionUI;
        }
    }

    /// <summary>
    /// Two overloads let one handler name fit delegates with or without a product id; the id is
    /// ignored.
    /// </summary>
    void UpdateSubscriptionUI()
    {
        UpdateSubscriptionUI(string.Empty);
    }

    void UpdateSubscriptionUI(string productId)
    {
        // Subscribed: step 1 hides, and step 2 shows only when subscribeColoredImage is assigned,
        // retargeting the button to step 2's Image. Not subscribed: step 2 hides, step 1 shows and
        // the button targets subscribeColoredImage.
        if(IAPEvraLioWorld.IsSubscribed)
        {
            //Hide Step1
            if (notSubscribedPanel)
                notSubscribedPanel.SetActive(false);

            if (subscribeColoredImage) //This means there is a different layout to get full version as well        
            {
                //Show Step2
                subscribedPanel.SetActive(true);
                Image image = subscribedPanel.GetComponent<Image>();                
                suscribeButton.targetGraphic = image;
            }
        }
        else
        {
            //Hide Step2
            if (subscribedPanel)
                subscribedPanel.SetActive(false);

            if (notSubscribedPanel)
            {
                //Show Step1
                notSubscribedPanel.SetActive(true);
                suscribeButton.targetGraphic = subscribeColoredImage;
            }
        }        
    }    
    
    void OpenGetFullVersionPanel()
    {
        // Falls back to the error popup if the full-version canvas is missing; if both are
        // missing, the click does nothing.
        if(ELLEDEX.UIManager.GetFullVersionTools)
        {
            ELLEDEX.UIManager.GetFullVersionTools.Open(useCalculator, ELLEDEX.UIManager.CanvasTween.fromBottom);
        }
        else if(ELLEDEX.UIManager.PopupTools != null)
        {
            ELLEDEX.UIManager.PopupTools.OpenErrorPanel();
        }
    }
}
