using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ELLEDEX;

/// <summary>
/// Contains methods and properties used to easily control the Verification panel.
/// </summary>
[System.Serializable]
public class VerificationPanelTools
{
    /// <summary>
    /// Opens the eagle eyed calculator, which asks for a mathematical result to confirm that is a parent opening the section
	/// We can optionally add an action which will override the default action (to open the canvas)
    /// </summary>
    /// <param name="onGoodReponseAction">Action to do when the parent correctly answers the calculator question</param>
    public void OpenCalculator( UnityEngine.Events.UnityAction onGoodReponseAction, UnityEngine.Events.UnityAction onBadAnswerAction = null )
    {
        // The verificator canvas is shown before its callbacks are set. The callbacks are in place
        // before any answer can be given.
        UIManager.Instance.ShowPanel(UIManager.Instance.ParentsVerificator.CanvasGroup, null);

		// Set on good and bad response action

		UIManager.Instance.ParentsVerificator.OnGoodAnswerCallback = onGoodReponseAction;
        UIManager.Instance.ParentsVerificator.OnBadAnwerCallback = onBadAnswerAction;

        
        if(ELLEDEX.SoundManager.Settings)
        {
            ELLEDEX.SoundManager.Settings.PlayOpenMenuButtonSound();
        }

		GAManager.LogStartEvent("calculator", true, true);
		GAManager.SetCurrentScreen(ScreenType.calculator_screen);
    }

	/// <summary>
    /// Opens the eagle eyed calculator, which asks for a mathematical result to confirm that is a parent opening the section
	/// We then want to open a canvasGroup as a child 
	/// on the children menu once the correct result is input
    /// </summary>
    /// <param name="onGoodReponseAction">Action to do when the parent correctly answers the calculator question</param>
    public void OpenCalculatorAndSetToOpenCanvas( CanvasGroup canvasToOpen, UnityAction onPanelOpenedAction = null, UIManager.CanvasTween tween = UIManager.CanvasTween.none)
    {
		// The combined delegate first brings the canvas to front and shows it, then runs
		// onPanelOpenedAction.
		UnityAction action = () => 
        {
			// Put the panel above the other panels as the last child
			canvasToOpen.transform.SetAsLastSibling();
			// CanvasTween.none uses ShowPanel's own default instead of passing a tween.
			if(tween != UIManager.CanvasTween.none)
			{
				UIManager.Instance.ShowPanel(canvasToOpen, null, tween);
			}
			else
			{
				UIManager.Instance.ShowPanel(canvasToOpen, null);
			}
		};

		if(onPanelOpenedAction != null)
		{
			action += onPanelOpenedAction;
		}

        // No bad-answer action is passed, so a wrong answer only does what the verificator does by
        // itself.
        OpenCalculator(action, null );
    }

	/// <summary>
    /// Sets an action which will be triggered when the parents calculator is canceled
    /// </summary>
    /// <param name="action"></param>
    public void SetOnCanceledCalculatorAction(UnityEngine.Events.UnityAction action)
    {
        // Only one cancel action is held. Each call replaces the previous one.
        UIManager.Instance.ParentsVerificator.OnCanceled = action;
    }

	public void SetOnCloseCalculatorAction(UnityEngine.Events.UnityAction action)
    {
		Debug.Log("SET ON CALCULATOR CLOSE ACTION");
        UIManager.Instance.ParentsVerificator.OnClose = action;
    }

	public void CloseCalculator()
	{
		Debug.Log("CALLED CLOSE CALCULATOR");
		UIManager.Instance.ParentsVerificator.Close();
	}
}
