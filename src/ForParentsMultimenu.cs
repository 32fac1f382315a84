/*
 * Splits the parents panel into three tabbed submenus: news, about and settings. Opening a tab
 * closes the other two, so only one menu shows at a time. News opens at once. About and settings
 * open only after the calculator in ParentsVerificationTools calls back on a good answer. OnStart
 * registers this canvas with UIManager as the for-parents canvas and wires the tabs and the
 * full-version buttons.
 */
using UnityEngine;
using ELLEDEX;
using UnityEngine.UI;

public class ForParentsMultimenu : ForParentsBase {

    [System.Serializable]
    public class Submenu
    {
        public RectTransform menu;
        public Button button;
        public Text titleText;
        public Image titleSelectedImage;

        /// <summary>
        /// Open reads this value, so SetSelectedColor must be called first for the chosen color to
        /// take effect.
        /// </summary>
        private Color m_selectedColor = Color.white;

        public void SetSelectedColor(Color color)
        {
            this.m_selectedColor = color;
        }

        public void SetButtonAction(UnityEngine.Events.UnityAction action)
        {
            this.button.onClick.AddListener(action);
        }

        public void Open()
        {
            menu.gameObject.SetActive(true);

            titleText.color = m_selectedColor;
            titleSelectedImage.enabled = true;
        }

        public void Close()
        {
            menu.gameObject.SetActive(false);

            titleText.color = Constants.Colors.White;
            titleSelectedImage.enabled = false;
        }
    }

    [Header("Menus")]
    public Submenu newsMenu;
    public Submenu aboutMenu;
    public Submenu settingsMenu;

    [Header("Params")]
    public Color selectedMenuColor = Color.white;

    public Button[] getFullVersionButtons;

    /// <summary>
    /// Does not call the base, so the analytics logging and scroll enabling in ForParentsBase do
    /// not run here; each opening resets to the news tab.
    /// </summary>
    protected override void OnPanelOpened()
    {
        Debug.Log("open child panel");

        this.OpenNewsMenu();
    }
    protected override void OnStart()
    {
        this.GetComponent<Canvas>().sortingOrder = 10;
        Singleton<UIManager>.Instance.SetThisAsForParentsCanvas(this);

        newsMenu.SetButtonAction(this.OpenNewsMenu);
        aboutMenu.SetButtonAction(this.OpenAboutMenu);
        settingsMenu.SetButtonAction(this.OpenSettingsMenu);

        for (int i = 0; i < getFullVersionButtons.Length; i++)
        {
            Button button = getFullVersionButtons[i];

            button.onClick.AddListener(OpenGetFullVersionCanvas);
        }
    }

    void OpenNewsMenu()
    {
        Debug.Log("Opening news menu!");

        aboutMenu.Close();
        settingsMenu.Close();

        newsMenu.SetSelectedColor(selectedMenuColor);
        newsMenu.Open();
    }
    void OpenAboutMenu()
    {
        // The tab is never opened directly; the calculator calls
        // OpenAboutMenuOnCalculatorGoodAnswer only on a good answer.
        UIManager.ParentsVerificationTools.OpenCalculator(this.OpenAboutMenuOnCalculatorGoodAnswer);
    }
    void OpenSettingsMenu()
    {
        UIManager.ParentsVerificationTools.OpenCalculator(this.OpenSettingsMenuOnCalculatorGoodAnswer);
    }
    void OpenAboutMenuOnCalculatorGoodAnswer()
    {
        aboutMenu.SetSelectedColor(selectedMenuColor);
        settingsMenu.Close();
        newsMenu.Close();
        aboutMenu.Open();
    }
    void OpenSettingsMenuOnCalculatorGoodAnswer()
    {
        settingsMenu.SetSelectedColor(selectedMenuColor);
        newsMenu.Close();
        aboutMenu.Close();
        settingsMenu.Open();
    }

	public void OpenGetFullVersionCanvas()
    {
        // This canvas starts closing after half a second while the full-version canvas slides in
        // from the bottom, without the calculator.
        CloseAfterTime(.5f);
		GAManager.SetCurrentScreen(ELLEDEX.ScreenType.get_full_version_screen);
		UIManager.GetFullVersionTools.Open(false, ELLEDEX.UIManager.CanvasTween.fromBottom);
	}
}
