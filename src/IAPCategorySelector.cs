/*
 * Makes a UI button act as a catalogue category tab. A click, once gfvc is set, highlights the
 * tab, records it as gfvc's current selector and raises OnCategorySelected. SetSelectedFeedback
 * swaps the text and background colours between the selected and unselected looks.
 */
using static ELLEDEX.Constants;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IAPCategorySelector : MonoBehaviour
{
	public GameObject separator;
	public Text text;
	public Button button;
	public Image backgroundImage;
	public int index;
	public IAPProductsInCategory categoryToOpen;

	public Color feedbackColor;
	
	public UnityAction OnCategorySelected = null;
	
	[HideInInspector]
	public GetFullVersionCanvasWithEvraLioWorld gfvc;

	private void Awake()
	{
		if (button)
		{
			button.onClick.AddListener(SelectCategory);
		}
	}

	void SelectCategory()
	{
		// Without gfvc, a click does nothing, not even the highlight.
		if (gfvc)
		{
			SetSelectedFeedback(true);
			gfvc.currentCategorySelector = this;

			OnCategorySelected?.Invoke();
		}
	}

	public void SetSelectedFeedback(bool selected)
	{
		if (selected)
		{
			text.color = Colors.White;
			backgroundImage.color = feedbackColor;
		}
		else
		{
			text.color = feedbackColor;
			backgroundImage.color = Colors.White;
		}
	}
}
