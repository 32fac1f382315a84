/*
 * Serves as the abstract base for parent verification panels, where subclasses decide which
 * numeric answer is good. It holds the callbacks for a good answer, a bad answer, a close and a
 * cancel. Close calls OnClose once, clears it and hides the panel's CanvasGroup. Cancel closes
 * first and then calls OnCanceled once.
 */
using UnityEngine;
using ELLEDEX;
using UnityEngine.UI;

public abstract class ParentsVerification : MonoBehaviour
{

    [SerializeField] internal RectTransform mainPanel;

    public Button[] closeButtons;

    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Looks up the CanvasGroup on first access and caches it in m_canvasGroup, which Close uses
    /// directly.
    /// </summary>
    public CanvasGroup CanvasGroup
    {
        get
        {
            if (this.m_canvasGroup == null)
                this.m_canvasGroup = GetComponent<CanvasGroup>();

            return this.m_canvasGroup;
        }
    }

    /// <summary>
    /// If no MainPanel is assigned, it is looked up by child name. Every close button calls Cancel,
    /// so closing with a button counts as a cancellation.
    /// </summary>
    void Awake()
    {
        if (this.CanvasGroup == null)
            this.m_canvasGroup = GetComponent<CanvasGroup>();

        if (this.mainPanel == null)
            this.mainPanel = this.transform.Find("MainPanel") as RectTransform;


        for (int i = 0; i < closeButtons.Length; i++)
        {
            Button button = closeButtons[i];

            button.onClick.AddListener(Cancel);
        }
    }

    private UnityEngine.Events.UnityAction onGoodAnswerCallback;
    public UnityEngine.Events.UnityAction OnGoodAnswerCallback
    {
        get
        {
            return onGoodAnswerCallback;
        }
        set
        {
            onGoodAnswerCallback = value;
        }
    }
    public UnityEngine.Events.UnityAction OnBadAnwerCallback;

    public abstract bool IsGoodAnswer(int result);
    public UnityEngine.Events.UnityAction OnClose;

    public VerificationPanelTools parentsVerificationTools = new VerificationPanelTools();
    public UnityEngine.Events.UnityAction OnCanceled;

    /// <summary>
    /// Each callback is cleared after it runs, so it fires only once per assignment.
    /// </summary>
    public virtual void Close()
    {
		GAManager.LogReturnEvent("calculator", true, true);
        if (OnClose != null)
        {
            OnClose();
            OnClose = null;
        }
        Singleton<UIManager>.Instance.HidePanel(this.m_canvasGroup);
    }

    /// <summary>
    /// Order matters: OnClose runs inside Close before OnCanceled is called.
    /// </summary>
    public void Cancel()
    {
        Close();

        if (OnCanceled != null)
        {
            OnCanceled();
            OnCanceled = null;
        }
    }

}
