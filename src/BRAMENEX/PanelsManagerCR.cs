/*
 * Builds a popup out of a fixed set of serialized sections: a title row, a character-plus-text
 * block, an image-plus-text block, two complex buttons, an image-button row and a text-button row.
 * Callers compose a popup by calling several Set methods in turn. Each method writes text, picks
 * sprites, swaps button listeners and toggles child objects, and all of them except SetTitleInfo
 * then activate their panel. Start wires every cancel button to ClosePopup, closes all menus
 * through PopupPanelTools and hides the parent canvas. ShowCoolStuff separately plays a chain of
 * LeanTween scale, move and rotate animations on two decorative objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BRAMENEX;
using Object = UnityEngine.Object;

namespace BRAMENEX
{
    public class PanelsManagerCR : Singleton<PanelsManagerCR>
    {
		/// <summary>
		/// Root of the popup; Start deactivates its GameObject, so the popup begins hidden until
		/// other code shows it.
		/// </summary>
		[SerializeField] public RectTransform parentCanvas;
		[SerializeField] public RectTransform positionCanvas;
		/// <summary>
		/// Start gives each entry ClosePopup as a click listener, so every element must be
		/// assigned.
		/// </summary>
		[SerializeField] public Button[] cancelButtons;
		/// <summary>
		/// backCoolStuff and frontCoolStuff are the decorations animated by ShowCoolStuff. The back
		/// object is scaled as a whole, while each direct child of the front object gets its own
		/// staggered animation.
		/// </summary>
		[SerializeField] public GameObject backCoolStuff;
		[SerializeField] public GameObject frontCoolStuff;
		[SerializeField] public Image waitingMango;
		[SerializeField] public UISetHeightDependingOnActivePanels backgroundSizer;

		/// <summary>
		/// Unlike the other sections the title has no panel object, so SetTitleInfo only toggles
		/// its image, text and stars and never activates a container.
		/// </summary>
		[SerializeField] public TitleInfo titleInfo;
		[SerializeField] public CarlPlusTextPanel carlPlusTextPanel;
		[SerializeField] public ImagePlusTextPanel imagePlusTextPanel;
		[SerializeField] public ImageButtonsPanel imageButtonsPanel;
		[SerializeField] public ComplexButtonPanel complexButton1;
		[SerializeField] public ComplexButtonPanel complexButton2;
		[SerializeField] public TextButtonsPanel textButtonsPanel;

		[SerializeField] public RectTransform[] zoomingPanels;

		public bool panelOpen;
		public float tweenTime = 0.8f;

		//------------------------TITLE-CLASS---------------------------------
		[System.Serializable]
		public class TitleInfo
		{
			public enum TitleType
			{TextOnly, TextAndIcon, Stars};

			public Image leftImage;
			public Text text;
			public RectTransform stars;
			/// <summary>
			/// Holds the last type passed to SetTitleInfo; each call overwrites the Inspector
			/// value.
			/// </summary>
			public TitleType panelType;
			/// <summary>
			/// Used as the icon when SetTitleInfo gets TextAndIcon with a null sprite.
			/// </summary>
			public Sprite defaultSprite;
		}

		//------------------------CARL-PLUS-TEXT-CLASS---------------------------------
		[System.Serializable]
		public class CarlPlusTextPanel
		{
			public enum CarlPanelType
			{Happy, Sad};

			public GameObject panel;
			public Image carlImage;
			public Text text;
			/// <summary>
			/// SetCarlPlusTextPanel chooses the sprite from its own argument and neither reads nor
			/// writes this field.
			/// </summary>
			public CarlPanelType panelType;
			/// <summary>
			/// happySprite and sadSprite are the two faces SetCarlPlusTextPanel chooses between.
			/// </summary>
			public Sprite happySprite;
			public Sprite sadSprite;
		}

		//------------------------IMAGE-PLUS-TEXT-CLASS---------------------------------
		[System.Serializable]
		public class ImagePlusTextPanel
		{
			public enum PanelType
			{TextOnly, ImageOnly, TextAndImage};

			public GameObject panel;
			public Image image;
			public Text text;
			/// <summary>
			/// Only a default; SetImagePlusTextPanel takes the type as an argument and leaves this
			/// field unchanged.
			/// </summary>
			public PanelType panelType = PanelType.TextAndImage;
			/// <summary>
			/// Fallback image for ImageOnly and TextAndImage when no sprite is passed.
			/// </summary>
			public Sprite defaultSprite;
		}

		//------------------------COMPLEX-BUTTON-CLASS---------------------------------
		[System.Serializable]
		public class ComplexButtonPanel
		{
			public GameObject panel;
			public Button button;
			public Image image;
			public Text title;
			public Text body;
			public Sprite defaultSprite;
		}

		//------------------------IMAGE-BUTTONS-CLASS---------------------------------
		[System.Serializable]
		public class ImageButtonsPanel
		{
			public enum PanelType
			{OneButton, TwoButtons};

			public GameObject panel;
			public Button acceptButton;
			public Button cancelButton;
			/// <summary>
			/// Only a default; SetImageButtonsPanel uses its argument and never writes this field.
			/// </summary>
			public PanelType panelType = PanelType.TwoButtons;
			/// <summary>
			/// defaultAcceptSprite and defaultCancelSprite replace a null accept or cancel sprite
			/// in SetImageButtonsPanel.
			/// </summary>
			public Sprite defaultAcceptSprite;
			public Sprite defaultCancelSprite;
		}

		//------------------------TEXT-BUTTONS-CLASS---------------------------------
		[System.Serializable]
		public class TextButtonsPanel
		{
			public enum PanelType
			{OneOption, AcceptOrCancel, AcceptCancelOrLater};

			public GameObject panel;
			public Button acceptButton;
			public Button cancelButton;
			public Button laterButton;
			/// <summary>
			/// Only a default; SetTextButtonsPanel uses its argument and never writes this field.
			/// </summary>
			public PanelType panelType = PanelType.AcceptOrCancel;
		}



        //-----------------------------------------------------------------------

        void Start()
        {
			NotImplementedLogs.Log("OLD POPUP SYSTEM - DELETE WHEN FINISHED");
            for(int i = 0; i < cancelButtons.Length; i++)
            {
                // Each cancel button routes its click to ClosePopup, which hands the closing work
                // to PopupPanelTools.
                cancelButtons[i].onClick.AddListener(ClosePopup);
            }

			// Resets to the closed state before any setter runs: all menus are closed, panelOpen
			// is false and the parent canvas is hidden.
			PopupPanelTools.CloseAllMenus();
			panelOpen = false;

			parentCanvas.gameObject.SetActive(false);
			

	    }

        public void ClosePopup()
        {
			// This exists as an instance method so it can be passed to Button.onClick.AddListener
			// as a UnityAction.
			PopupPanelTools.ClosePanelStatic();
		}

        //-----------------//
        // SETUP FUNCTIONS //
        //-----------------//

        //-------------------------------------TITLE--------------------------------------
		public void SetTitleInfo(TitleInfo.TitleType titleType, string textID, Sprite sprite = null)
        {
            // Each case sets the visibility of all three title parts, so the previous type's
            // layout never leaks into the next one.
            switch (titleType)
            {
                // Stars ignores textID and sprite, and leaves the hidden text holding its old
                // string.
                case TitleInfo.TitleType.Stars:
                    titleInfo.leftImage.gameObject.SetActive(false);
                    titleInfo.text.gameObject.SetActive(false);
                    titleInfo.stars.gameObject.SetActive(true);
                    break;
                case TitleInfo.TitleType.TextOnly:
                    titleInfo.text.text = GetLocTextByID(textID);
                    titleInfo.leftImage.gameObject.SetActive(false);
                    titleInfo.text.gameObject.SetActive(true);
                    titleInfo.stars.gameObject.SetActive(false);
                    break;
                case TitleInfo.TitleType.TextAndIcon:
                    // A null sprite falls back to defaultSprite, so the icon never keeps the
                    // previous popup's image.
                    if(sprite != null)
                    {
                        titleInfo.leftImage.sprite = sprite;
                    }
                    else
                    {
                        titleInfo.leftImage.sprite = titleInfo.defaultSprite;
                    }
                    titleInfo.text.text = GetLocTextByID(textID);
                    titleInfo.leftImage.gameObject.SetActive(true);
                    titleInfo.text.gameObject.SetActive(true);
                    titleInfo.stars.gameObject.SetActive(false);
                    break;
            }
            // Stored after the switch. A value outside the enum matches no case and changes only
            // this field.
            titleInfo.panelType = titleType;
        }
		//-------------------------------------CARL-PLUS-TEXT--------------------------------------
		public void SetCarlPlusTextPanel(CarlPlusTextPanel.CarlPanelType panelType, string textID)
        {
            // Only the sprite depends on the type; the text is set and the panel shown in both
            // cases.
            switch (panelType)
            {
                case CarlPlusTextPanel.CarlPanelType.Happy:
                    carlPlusTextPanel.carlImage.sprite = carlPlusTextPanel.happySprite;
                    break;
                case CarlPlusTextPanel.CarlPanelType.Sad:
                    carlPlusTextPanel.carlImage.sprite = carlPlusTextPanel.sadSprite;
                    break;
            }
            carlPlusTextPanel.text.text = GetLocTextByID(textID);
			carlPlusTextPanel.panel.SetActive(true);
        }
        //-------------------------------------IMAGE-PLUS-TEXT--------------------------------------
		public void SetImagePlusTextPanel(ImagePlusTextPanel.PanelType panelType, string textID, Sprite sprite = null)
        {
            // ImageOnly ignores textID and leaves the hidden text holding its old string. TextOnly
            // likewise leaves the hidden image holding its previous sprite.
            switch (panelType)
            {
                case ImagePlusTextPanel.PanelType.TextOnly:
                    imagePlusTextPanel.text.text = GetLocTextByID(textID);
                    imagePlusTextPanel.image.gameObject.SetActive(false);
                    imagePlusTextPanel.text.gameObject.SetActive(true);
                    break;
                case ImagePlusTextPanel.PanelType.ImageOnly:
                    if (sprite != null)
					{
						imagePlusTextPanel.image.sprite = sprite;
					}
                    else
                    {
                        imagePlusTextPanel.image.sprite = imagePlusTextPanel.defaultSprite;
                    }
                    imagePlusTextPanel.image.gameObject.SetActive(true);
                    imagePlusTextPanel.text.gameObject.SetActive(false);
                    break;
                case ImagePlusTextPanel.PanelType.TextAndImage:
                    imagePlusTextPanel.text.text = GetLocTextByID(textID);
                    if (sprite != null)
					{
						imagePlusTextPanel.image.sprite = sprite;
                    }
                    else
                    {
                        imagePlusTextPanel.image.sprite = imagePlusTextPanel.defaultSprite;
                    }
                    imagePlusTextPanel.image.gameObject.SetActive(true);
                    imagePlusTextPanel.text.gameObject.SetActive(true);
                    break;
            }
            imagePlusTextPanel.panel.SetActive(true);
        }
		//-------------------------------------COMPLEX-BUTTON-PANEL--------------------------------------
		public void SetComplexButtonPanel(bool first, string titleId, string bodyTextId, UnityAction onButtonPressed, Sprite sprite = null)
        {
            // A true value for first picks complexButton1, otherwise complexButton2; both panels
            // go through the same code path.
            ComplexButtonPanel currentPanel = first ? complexButton1 : complexButton2;
            // Without a sprite the old one stays on the Image, but the image object is hidden
            // below, so defaultSprite plays no part here.
            if(sprite != null)
            {
                currentPanel.image.sprite = sprite;
            }
            currentPanel.title.text = GetLocTextByID(titleId);
            currentPanel.body.text = GetLocTextByID(bodyTextId);
            // Clearing before adding stops a reused button from also firing a handler left by an
            // earlier popup.
            currentPanel.button.onClick.RemoveAllListeners();
            currentPanel.button.onClick.AddListener(onButtonPressed);
            // The image is visible only when a sprite was passed. For example,
            // SetComplexButtonPanel(true, "a", "b", act) shows complexButton1 with title "a", body
            // "b" and no image.
            currentPanel.image.gameObject.SetActive(sprite != null);
            currentPanel.body.gameObject.SetActive(true);
            currentPanel.title.gameObject.SetActive(true);
            currentPanel.panel.SetActive(true);
        }

		//-------------------------------------IMAGE-BUTTONS-PANEL--------------------------------------
		public void SetImageButtonsPanel(ImageButtonsPanel.PanelType panelType, Sprite acceptSprite, 
            Sprite cancelSprite, UnityAction acceptAction, UnityAction cancelAction = null)
        {
            // OneButton hides cancelButton but leaves its sprite and listeners as the last popup
            // left them.
            switch (panelType)
            {
                case ImageButtonsPanel.PanelType.OneButton:
                    if (acceptSprite != null)
                    {
                        imageButtonsPanel.acceptButton.image.sprite = acceptSprite;
                    }
                    else
                    {
                        imageButtonsPanel.acceptButton.image.sprite = imageButtonsPanel.defaultAcceptSprite;
                    }
                    // Listeners are cleared first, so a null acceptAction leaves the accept button
                    // with no handler at all.
                    imageButtonsPanel.acceptButton.onClick.RemoveAllListeners();
                    if (acceptAction != null)
                    {
                        imageButtonsPanel.acceptButton.onClick.AddListener(acceptAction);
                    }
                    imageButtonsPanel.cancelButton.gameObject.SetActive(false);
                    break;
                // Sets up the accept button exactly as OneButton does. The cancel button then gets
                // the same treatment with its own default sprite and is shown.
                case ImageButtonsPanel.PanelType.TwoButtons:
                    if (acceptSprite != null)
                    {
                        imageButtonsPanel.acceptButton.image.sprite = acceptSprite;
                    }
                    else
                    {
                        imageButtonsPanel.acceptButton.image.sprite = imageButtonsPanel.defaultAcceptSprite;
                    }
                    imageButtonsPanel.acceptButton.onClick.RemoveAllListeners();
                    if (acceptAction != null)
                    {
                        imageButtonsPanel.acceptButton.onClick.AddListener(acceptAction);
                    }
                    if (cancelSprite != null)
                    {
                        imageButtonsPanel.cancelButton.image.sprite = cancelSprite;
                    }
                    else
                    {
                        imageButtonsPanel.cancelButton.image.sprite = imageButtonsPanel.defaultCancelSprite;
                    }
                    imageButtonsPanel.cancelButton.onClick.RemoveAllListeners();
                    if (cancelAction != null)
                    {
                        imageButtonsPanel.cancelButton.onClick.AddListener(cancelAction);
                    }
                    imageButtonsPanel.cancelButton.gameObject.SetActive(true);
                    break;
            }
            imageButtonsPanel.panel.SetActive(true);
        }
		//-------------------------------------TEXT-BUTTONS-PANEL--------------------------------------
		/* Simple function to set an info panel with view options (plain text buttons).
         * The panels looks like this:
		 * One option:
		 *      /----------------\
		 *     (                ) 
		 *     (    < accept >  ) [PANEL]
		 *     (                ) 
		 *      \----------------/
		 * Accept or Cancel:
		 *      /----------------\
		 *     (                ) 
		 *     ( <accept|cancel> ) [PANEL]
		 *     (                ) 
		 *      \----------------/
		 * 
		 * Accept, Cancel or Later:
		 *      /----------------\
		 *     (                ) 
		 *     ( < accetp|later|cancel >) [PANEL]
		 *     (                ) 
		 *      \----------------/
		 * 
		 * Actions for accept, cancel and later can be set.
		 * Only one (acceptAction) is compulsory to be set (others by default they are NULL).
		 * acceptTextID recives the ID for the accept text string, cancelTextID recives the ID for
		 * the cancel text string and laterTextID recives the ID for the later text string (same as accept).
		 * boolean withButtonImage enables or disables the outline of the buttons.
		 */
		public void SetTextButtonsPanel(TextButtonsPanel.PanelType panelType,
            string acceptTextID, UnityAction acceptAction,
            bool withButtonImage = true, string cancelTextID = "", UnityAction cancelAction = null,
            string laterTextID = "", UnityAction laterAction = null)
        {
            // All three buttons lose their old listeners whatever the type. Buttons hidden by the
            // switch therefore keep no stale handlers, unlike the hidden cancel button of the
            // image-buttons panel.
            textButtonsPanel.acceptButton.onClick.RemoveAllListeners();
            if(acceptAction != null)
            {
                textButtonsPanel.acceptButton.onClick.AddListener(acceptAction);
            }
            textButtonsPanel.cancelButton.onClick.RemoveAllListeners();
            if (cancelAction != null)
            {
                textButtonsPanel.cancelButton.onClick.AddListener(cancelAction);
            }
            textButtonsPanel.laterButton.onClick.RemoveAllListeners();
            if (laterAction != null)
            {
                textButtonsPanel.laterButton.onClick.AddListener(laterAction);
            }
            switch (panelType)
            {
                case TextButtonsPanel.PanelType.OneOption:
                    // GetComponentInChildren returns the first Text on the button itself or below
                    // it. It returns null if there is none, and setting .text on that throws.
                    textButtonsPanel.acceptButton.GetComponentInChildren<Text>().text = GetLocTextByID(acceptTextID);
                    textButtonsPanel.acceptButton.gameObject.SetActive(true);
                    textButtonsPanel.cancelButton.gameObject.SetActive(false);
                    textButtonsPanel.laterButton.gameObject.SetActive(false);
                    break;
                case TextButtonsPanel.PanelType.AcceptOrCancel:
                    textButtonsPanel.acceptButton.GetComponentInChildren<Text>().text = GetLocTextByID(acceptTextID);
                    textButtonsPanel.cancelButton.GetComponentInChildren<Text>().text = GetLocTextByID(cancelTextID);
                    textButtonsPanel.acceptButton.gameObject.SetActive(true);
                    textButtonsPanel.cancelButton.gameObject.SetActive(true);
                    textButtonsPanel.laterButton.gameObject.SetActive(false);
                    break;
                case TextButtonsPanel.PanelType.AcceptCancelOrLater:
                    textButtonsPanel.acceptButton.GetComponentInChildren<Text>().text = GetLocTextByID(acceptTextID);
                    textButtonsPanel.cancelButton.GetComponentInChildren<Text>().text = GetLocTextByID(cancelTextID);
                    textButtonsPanel.laterButton.GetComponentInChildren<Text>().text = GetLocTextByID(laterTextID);
                    textButtonsPanel.acceptButton.gameObject.SetActive(true);
                    textButtonsPanel.cancelButton.gameObject.SetActive(true);
                    textButtonsPanel.laterButton.gameObject.SetActive(true);
                    break;
            }
            // Only direct children of the panel are checked. Children without an Outline are
            // skipped, and withButtonImage false turns off every outline found.
            for (int i = 0; i < textButtonsPanel.panel.transform.childCount; i++)
            {
				if (textButtonsPanel.panel.transform.GetChild(i).GetComponent<Outline>())
				{
					textButtonsPanel.panel.transform.GetChild(i).GetComponent<Outline>().enabled = withButtonImage;
				}
            }
            
            textButtonsPanel.panel.SetActive(true);
        }

        //-------------------------------------------------------------------------

        public void ShowCoolStuff(bool show)
        {
            // Start delay for the first front child; each later child starts 0.2 s after the
            // previous one.
            float time = 0.25f;
            // Both objects are hidden first. A call with false ends here, and a call with true
            // restarts from a hidden state.
            backCoolStuff.SetActive(false);
            frontCoolStuff.SetActive(false);
            if (!show)
            {
                return;
            }
            backCoolStuff.SetActive(show);
            frontCoolStuff.SetActive(show);

            // The back object pops in. It scales from 0.1 up to 1.15 over 0.75 s after a 0.2 s
            // delay, drops to 0.85, rises to 1.15 again and settles at 1. Each step starts in the
            // previous step's callback, about 1.62 s in all.
            backCoolStuff.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One * 0.1f;
            ELLEDEX.Tween.Launch(LeanTween.scale(backCoolStuff, ELLEDEX.Constants.Vectors.One * 1.15f, 0.75f).setEaseInSine().setDelay(0.2f), delegate
            {
                ELLEDEX.Tween.Launch(LeanTween.scale(backCoolStuff, ELLEDEX.Constants.Vectors.One * 0.85f, 0.25f).setEaseOutSine(), delegate
                {
                    ELLEDEX.Tween.Launch(LeanTween.scale(backCoolStuff, ELLEDEX.Constants.Vectors.One * 1.15f, 0.25f).setEaseInSine(), delegate
                    {
                        ELLEDEX.Tween.Launch(LeanTween.scale(backCoolStuff, ELLEDEX.Constants.Vectors.One * 1, 0.17f).setEaseInOutSine(), null);
                    });
                });
            });

            for (int i = 0; i < frontCoolStuff.transform.childCount; i++)
            {
                GameObject img = frontCoolStuff.transform.GetChild(i).gameObject;
                // The child's z scale is read before the shrink and becomes the uniform target
                // scale below. A child scaled (1,1,1) therefore grows back to 1 on every axis.
                float z = img.transform.localScale.z;
                img.transform.localScale = ELLEDEX.Constants.Vectors.One * 0.05f;
                // Target is 10 units left and 15 up from the current anchored position, with z set
                // to zero.
                Vector3 targetPos = new Vector3(img.GetComponent<RectTransform>().anchoredPosition.x - 10.0f, img.GetComponent<RectTransform>().anchoredPosition.y + 15.0f, 0.0f);
                // A ping-pong with one loop moves the child out and back once. The identical move
                // below repeats this 2 s later and is started directly on LeanTween rather than
                // through Tween.Launch.
                ELLEDEX.Tween.Launch(LeanTween.move(img.GetComponent<RectTransform>(), targetPos, 0.37f).setEaseInOutSine().setDelay(time).setLoopPingPong(1), null);
                ELLEDEX.Tween.Launch(LeanTween.rotateAround(img, Vector3.forward, 120.0f, 0.75f).setEaseInOutSine().setDelay(time), null);
                ELLEDEX.Tween.Launch(LeanTween.scale(img.GetComponent<RectTransform>(), ELLEDEX.Constants.Vectors.One * z, 2.0f).setEaseInSine().setEaseOutElastic().setDelay(time), null);
                LeanTween.move(img.GetComponent<RectTransform>(), targetPos, 0.37f).setEaseInOutSine().setDelay(time + 2.0f).setLoopPingPong(1);
                // With three children the delays come out as 0.25, 0.45 and 0.65 s.
                time += 0.2f;
            }
        }

        //--------------------------------------------------------------------------------

        private string GetLocTextByID(string id)
        {
            // Returns the ID itself, so every setter writes its ID argument directly as the
            // visible text.
            return id;
        }
    }
}
