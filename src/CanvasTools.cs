/*
 * Base behaviour for UI panels shown through the UIManager singleton. Awake makes sure a
 * CanvasGroup exists, wires each close button to Close, then calls the OnAwake hook, and Update
 * forwards to OnUpdate. Open either shows the panel at once or hands it to the parent calculator
 * check. Subclasses react through OnPanelOpened and OnPanelClosed, and onPanelClosedCallback lets
 * outside code hear about closing.
 */
using System.Collections;
using System.Collections.Generic;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class CanvasTools : MonoBehaviour
{
    [HideInInspector] public CanvasGroup canvasGroup;

    [Header("Base References")] 
    public RectTransform parentCanvasTween;
    
    public Button[] closeButtons;

    public ScrollRect scrollRect;
    
    public UnityAction onPanelClosedCallback;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // if no canvas group found, add one!
        if (!canvasGroup)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        for (int i = 0; i < closeButtons.Length; i++)
        {
            closeButtons[i].onClick.AddListener(Close);
        }

        OnAwake();
    }

    public void Update()
    {
        OnUpdate();
    }
    
    public virtual void OnAwake(){}
    public virtual void OnUpdate(){}

    /// <summary>
    /// Opens the UIManager.ForParentsTools panel, not this one, with the calculator check; the next
    /// method does the same without it.
    /// </summary>
    public virtual void OpenWithCalculatorCheck()
    {
        UIManager.ForParentsTools.Open(true);
    }

    public virtual void OpenWithoutCalculatorCheck()
    {
        UIManager.ForParentsTools.Open(false);
    }


    public void Open(bool useCalculator, UIManager.CanvasTween tween = UIManager.CanvasTween.none)
    {

        // Scrolls the content back to the start on each axis the ScrollRect moves along, leaving
        // the other axis as it was.
        if (scrollRect)
        {
            var currentRect = scrollRect.content.GetComponent<RectTransform>().anchoredPosition;
            if (scrollRect.vertical)
                currentRect.y = 0;
            if (scrollRect.horizontal)
                currentRect.x = 0;
            scrollRect.content.GetComponent<RectTransform>().anchoredPosition = currentRect;
        }

        if (useCalculator)
        {
            // With the calculator, OnPanelOpened and the tween are passed along to run later.
            UIManager.ParentsVerificationTools.OpenCalculatorAndSetToOpenCanvas(canvasGroup, OnPanelOpened, tween);
        }
        else
        {
            if (tween == UIManager.CanvasTween.none)
                Singleton<UIManager>.Instance.ShowPanel(canvasGroup);
            else
            {
                Singleton<UIManager>.Instance.ShowPanel(canvasGroup, null, tween);
            }
            // Without the calculator the panel is shown at once, so OnPanelOpened runs right away.
            OnPanelOpened();
        }

        if (SoundManager.Settings)
            SoundManager.Settings.PlayOpenMenuButtonSound();
    }

    protected virtual void OnPanelOpened()
    {
        Debug.Log("Panel opened base!");
    }

    public void Close()
    {
        Close(true);
    }

    public void Close(bool callOnPanelClosed)
    {
        if (SoundManager.Settings)
            SoundManager.Settings.PlayCloseMenuButtonSound();

        // Rebuilds canvasGroup the way Awake does when the field is null, so HidePanel gets a
        // group.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // if no canvas group found, add one!
            if (!canvasGroup)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        Singleton<UIManager>.Instance.HidePanel(canvasGroup);
        
        if(callOnPanelClosed)
            OnPanelClosed();
        
        SoundManager.PlaySound("name", true);
    }

    public void CloseAfterTime(float time)
    {
        // The close notification fires now, and the delayed Close passes false, so OnPanelClosed
        // runs once rather than twice.
        OnPanelClosed();
        StartCoroutine(CloseAfterTimeCR(time));
    }

    IEnumerator CloseAfterTimeCR(float time)
    {
        yield return new WaitForSeconds(time);
        Close(false);
    }
    
    protected virtual void OnPanelClosed()
    {
        if (onPanelClosedCallback != null)
        {
            onPanelClosedCallback.Invoke();
        }
    }

    /// <summary>
    /// Logs when the singleton is missing and returns its presence through Unity's object-to-bool
    /// conversion.
    /// </summary>
    protected bool UIManagerInstance()
    {
        if (Singleton<UIManager>.Instance == null)
        {
            Debug.LogError("no ui manager instance");
        }

        return Singleton<UIManager>.Instance;
    }

    /// <summary>
    /// Sets sorting order 10 only when a Canvas is on this object.
    /// </summary>
    public void SetSortingOrder()
    {
        if (GetComponent<Canvas>() != null)
            GetComponent<Canvas>().sortingOrder = 10;
    }
}
