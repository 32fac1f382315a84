/*
 * Drives a three-stage puzzle picker (category, then puzzle, then game mode) whose panels open and
 * close with staggered DOTween scale animations on their child elements. Setup starts once the
 * puzzles data asset is available: the controller compares categories, then builds the category
 * list and opens either the category menu or, when a category ID is already stored, the puzzle
 * menu directly. Each close call shrinks a panel's children and, when the last tween finishes,
 * deactivates the panel and sets `m_scaleTweenersIsZero` back to true. Each open coroutine first
 * waits on that shared flag, so a new panel only grows in after the previous one has fully shrunk.
 * `TweenBackgroundAndProps` then cross-fades the background and decorations that belong to the
 * active stage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ELLEDEX;
using SVGImporter;

namespace CCPUZZLES.Managers
{
public class PuzzleSelectionMenuController : Singleton<PuzzleSelectionMenuController>
{
	[Header("Params")]
	public GameDifficulty defaultDifficulty;

	[Header("Top Menu")]
	public Button goToMainMenuButton;
	public Button goToCategorySelectionMenu;
	public Button goToPuzzleSelectionMenu;

	[Header("Category Selector")]
	public RectTransform categorySelectorMenu;
	public SVGRenderer categorySelectorBackground;
	public GameObject categorySelectorDetails;
	public PuzzlesCategorySelectorUI categorySelectorPrefab;
	public UIScrollLooper categorySelectorScroller;
	public PuzzleSelectionImageSelector puzzleOfTheWeekSelector;

	[Header("Puzzle Selector")]
	public RectTransform puzzleSelectorMenu;
	public GameObject puzzleSelectorDetails;
	public PuzzleSelectionImageSelector puzzleSelectorPrefab;
	public UIScrollLooper puzzleSelectorScroller;

	[Header("Game Mode Selector")]
	public RectTransform gameModeSelectorMenu;
	public RectTransform gameModeSelectorsParent;
	public SVGRenderer gameModeSelectorBackground;
	public GameObject gameModeSelectorDetails;
	public RawImage[] gameModeSelectorImages;

	/// <summary>
	/// Renderers found under each details object, including inactive ones. They are cached once in
	/// `OnAwake` and faded by `TweenBackgroundAndProps`.
	/// </summary>
	SVGRenderer[] categoryDetailsSVG;
	SVGRenderer[] puzzleDetailsSVG;
	SVGRenderer[] gameModeSelectorDetailsSVG;
	SpriteRenderer[] gameModeSelectorDetailsSR;

	/// <summary>
	/// False while a close animation is still shrinking a panel. Set back to true by the `Disable*`
	/// callbacks and by the init and reset paths. Every open path spins on it before showing its
	/// panel.
	/// </summary>
	[SerializeField]
	bool m_scaleTweenersIsZero = true;
	WaitForSeconds m_fadeWaitForSeconds = new WaitForSeconds(0.2f);

	public CategoryPuzzlesData CurrentCategory { get; set; }

	public Text debugText;

	/// <summary>
	/// The renderer arrays must be filled here, before any `TweenBackgroundAndProps` call. If the
	/// data asset is not loaded yet, setup is deferred to its load event, and a failed load sends
	/// the player to the game selection scene instead.
	/// </summary>
	protected override void OnAwake()
	{
		goToMainMenuButton.onClick.AddListener(LoadMainMenuScene);
		goToCategorySelectionMenu.onClick.AddListener(OpenSelectCategoryMenu);
		goToPuzzleSelectionMenu.onClick.AddListener(OpenSelectPuzzleMenuWithoutLoadingCategory);
		categoryDetailsSVG = categorySelectorDetails.GetComponentsInChildren<SVGRenderer>(true);
		puzzleDetailsSVG = puzzleSelectorDetails.GetComponentsInChildren<SVGRenderer>(true);
		gameModeSelectorDetailsSVG = gameModeSelectorDetails.GetComponentsInChildren<SVGRenderer>(true);
		gameModeSelectorDetailsSR = gameModeSelectorDetails.GetComponentsInChildren<SpriteRenderer>(true);

		gameModeSelectorMenu.gameObject.SetActive(false);
		puzzleSelectorMenu.gameObject.SetActive(false);

		m_scaleTweenersIsZero = true;

		if (ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance != null)
		{
			Log("Instance scriptable exists");
			OnGameInitialized();
		}
		else
		{
			Log("Instance scriptable doesnt exists.starting to load");
			ScriptableObjectAddressable<PuzzlesDataScriptableObject>.OnScriptableObjectSingletonInitialized += (instance, success) =>
			{
				Log("Loaded. Success: " + success);
				if (success)
				{
					OnGameInitialized();
				}
				else
				{
					Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
				}
			};
		}
	}

	/// <summary>
	/// `InitUI` is attached as the callback before the comparison coroutine starts, so the UI is
	/// built only after categories have been compared and saved locally.
	/// </summary>
	void OnGameInitialized()
	{
		Log("game initialized");
		Log("fading out scenes manager");
		Singleton<ScenesManager>.Instance.FadeOut();
		ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.OnCategoriesComparedWithLocal = InitUI;
		StartCoroutine(ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.CompareCategoriesSetNewAndSaveToLocalCR(debugText));
		JALRITO.Managers.IAPEvraLioWorld.OnSubscribed += OnSubscribedUpdatedUI;
	}

	/// <summary>
	/// Unhooks the subscription handler that `OnGameInitialized` added to the static event.
	/// </summary>
	void OnDestroy()
	{
		if (JALRITO.Managers.IAPEvraLioWorld.OnSubscribed != null)
		{
			JALRITO.Managers.IAPEvraLioWorld.OnSubscribed -= OnSubscribedUpdatedUI;
		}
	}

	public void OpenSelectCategoryMenu()
	{
		StartCoroutine(OpenSelectCategoryMenuCR());
	}

	public void OpenSelectGameModeMenu()
	{
		StartCoroutine(OpenSelectGameModeMenuCR());
	}

	public void OpenSelectPuzzleMenuLoadingCategory()
	{
		StartCoroutine(AssignAddressablePuzzlesCR());
	}

	/// <summary>
	/// With a known category, the existing puzzle elements are grown back in without being rebuilt.
	/// Otherwise the flag is reset so the category coroutine's wait does not block on a stale
	/// false.
	/// </summary>
	public void OpenSelectPuzzleMenuWithoutLoadingCategory()
	{
		if (CurrentCategory != null)
		{
			CloseSelectGameModeMenu();
			CloseSelectCategoryMenu();
			StartCoroutine(OpenSelectPuzzleMenuWithoutLoadingCategoryCR());
		}
		else
		{
			m_scaleTweenersIsZero = true;
			OpenSelectCategoryMenu();
		}
	}

	/// <summary>
	/// Deactivating the category menu first makes the `CloseSelectCategoryMenu` call inside
	/// `AssignAddressablePuzzlesCR` return early, so no shrink tween runs and the flag stays as it
	/// is.
	/// </summary>
	void OpenSelectPuzzleMenuWithoutTweeningCategoryOut()
	{
		categorySelectorMenu.gameObject.SetActive(false);
		OpenSelectPuzzleMenuLoadingCategory();
	}

	public void CloseSelectCategoryMenu()
	{
		CloseMenu(categorySelectorMenu.gameObject, categorySelectorScroller.scrollRect.content, DisableCategoryMenu);
	}

	public void CloseSelectPuzzleMenu()
	{
		CloseMenu(puzzleSelectorMenu.gameObject, puzzleSelectorScroller.scrollRect.content, DisableSelectPuzzleMenu);
	}

	public void CloseSelectGameModeMenu()
	{
		CloseMenu(gameModeSelectorMenu.gameObject, gameModeSelectorsParent, DisableSelectGameModeMenu);
	}

	/// <summary>
	/// The three navigation buttons are hidden even when the menu is already inactive. The open
	/// coroutines turn the relevant one back on. Children shrink over 0.25 s each, staggered by
	/// 0.125 s; with four children the delays are 0, 0.125, 0.25 and 0.375 s, so the callback fires
	/// at about 0.625 s. `onFinished` is attached only to the last child's tween.
	/// </summary>
	void CloseMenu(GameObject menu, Transform content, TweenCallback onFinished)
    {
		goToCategorySelectionMenu.gameObject.SetActive(false);
		goToMainMenuButton.gameObject.SetActive(false);
		goToPuzzleSelectionMenu.gameObject.SetActive(false);

		// An inactive menu has nothing to animate, so the flag is left untouched.
		if (!menu.activeInHierarchy)
		{
			return;
		}

		m_scaleTweenersIsZero = false;
		float delay = 0f;
		for (int i = 0; i < content.childCount; i++)
		{
			if (i < content.childCount - 1)
			{
				content.GetChild(i).DOScale(0f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine);
			}
			else
			{
				content.GetChild(i).DOScale(0f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine).OnComplete(onFinished);
			}
			delay += 0.125f;
		}
	}

	/// <summary>
	/// Requests closing of the other two panels, waits until their shrink callbacks fire, then
	/// grows each category element from zero with the same 0.125 s stagger, starting at 0.01 s.
	/// </summary>
	IEnumerator OpenSelectCategoryMenuCR()
	{
		CloseSelectGameModeMenu();
		CloseSelectPuzzleMenu();

		while (!m_scaleTweenersIsZero)
			yield return null;

		goToMainMenuButton.gameObject.SetActive(true);
		categorySelectorMenu.gameObject.SetActive(true);
		ScenesManager.Instance.FadeOut();

		Transform content = categorySelectorScroller.scrollRect.content;

		float delay = 0.01f;
		for (int i = 0; i < content.childCount; i++)
		{
			content.GetChild(i).localScale = Constants.Vectors.Zero;
			content.GetChild(i).DOScale(1f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine);
			delay += 0.125f;
		}

		TweenBackgroundAndProps(false, false, true);
	}

	/// <summary>
	/// Reuses the puzzle elements already under the scroller. After the flag turns true it waits
	/// one more frame before activating the menu.
	/// </summary>
	IEnumerator OpenSelectPuzzleMenuWithoutLoadingCategoryCR()
	{
		while (!m_scaleTweenersIsZero)
			yield return null;

		yield return null;

		puzzleSelectorMenu.gameObject.SetActive(true);
		goToCategorySelectionMenu.gameObject.SetActive(true);

		Transform content = puzzleSelectorScroller.scrollRect.content;

		float delay = 0.01f;
		for (int i = 0; i < content.childCount; i++)
		{
			content.GetChild(i).localScale = Constants.Vectors.Zero;
			content.GetChild(i).DOScale(1f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine);
			delay += 0.125f;
		}

		TweenBackgroundAndProps(false, true, false);
	}

	/// <summary>
	/// Before growing the mode buttons, closes both other panels and waits for their shrink to
	/// finish.
	/// </summary>
	IEnumerator OpenSelectGameModeMenuCR()
    {
		CloseSelectPuzzleMenu();
		CloseSelectCategoryMenu();

		while (!m_scaleTweenersIsZero)
			yield return null;

		gameModeSelectorMenu.gameObject.SetActive(true);
		goToPuzzleSelectionMenu.gameObject.SetActive(true);

		float delay = 0.01f;
		for (int i = 0; i < gameModeSelectorsParent.childCount; i++)
		{
			gameModeSelectorsParent.GetChild(i).localScale = Constants.Vectors.Zero;
			gameModeSelectorsParent.GetChild(i).DOScale(1f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine);
			delay += 0.125f;
		}

		TweenBackgroundAndProps(true, false, false);
	}

	/// <summary>
	/// The three `Disable*` methods are the `OnComplete` callbacks passed to `CloseMenu`. They
	/// release the wait in the open coroutines.
	/// </summary>
	void DisableCategoryMenu()
	{
		categorySelectorMenu.gameObject.SetActive(false);
		m_scaleTweenersIsZero = true;
	}

	void DisableSelectPuzzleMenu()
	{
		m_scaleTweenersIsZero = true;
		puzzleSelectorMenu.gameObject.SetActive(false);
	}

	void DisableSelectGameModeMenu()
	{
		m_scaleTweenersIsZero = true;
		gameModeSelectorMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the remembered category and rebuilds the list, which re-runs each category element's
	/// availability update after a subscription.
	/// </summary>
	void OnSubscribedUpdatedUI(string productId)
	{
		CurrentCategory = null;
		InitUI();
	}

    /// <summary>
    /// Restores the default difficulty and a known starting state (only the category side visible,
    /// flag true) before rebuilding.
    /// </summary>
    void InitUI()
	{
		Log("UpdateIsNewUIAndOpenCategoryIfNeeded()");
		Singleton<GameManagerAppPuzzles>.Instance.CurrentDifficulty = defaultDifficulty;
		goToMainMenuButton.gameObject.SetActive(true);
		categorySelectorScroller.gameObject.SetActive(true);
		m_scaleTweenersIsZero = true;
		gameModeSelectorMenu.gameObject.SetActive(false);
		puzzleSelectorMenu.gameObject.SetActive(false);

		InitCategorySelectorsAndOpenFirstMenu();
	}



	void LoadMainMenuScene()
	{
		Singleton<ScenesManager>.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, true, true, true);
	}

	/// <summary>
	/// Walks the current category's puzzles, releasing each texture through `AddressablesManager`
	/// and clearing the reference. Does nothing when no category is set.
	/// </summary>
	public void UnloadAddressableTextures()
    {
		if (CurrentCategory != null)
		{
			for (int i = CurrentCategory.puzzles.Length - 1; i >= 0; i--)
			{
				AddressablesManager.ReleaseAsset(CurrentCategory.puzzles[i].texture);
				CurrentCategory.puzzles[i].texture = null;
			}
		}
	}

	/// <summary>
	/// Removes every existing category element except the puzzle-of-the-week selector, then creates
	/// one element per category in data order.
	/// </summary>
	void InitCategorySelectorsAndOpenFirstMenu()
	{
		Transform content = categorySelectorScroller.scrollRect.content;
		Log("CONTENT IS NULL: " + (content == null));
		for (int i = content.childCount - 1; i >= 0; i--)
		{
			if (puzzleOfTheWeekSelector == null || content.GetChild(i).gameObject != puzzleOfTheWeekSelector.gameObject)
			{
				Destroy(content.GetChild(i).gameObject);
			}
		}

		PuzzleElementData puzzleData = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.GetPuzzleOfTheWeek(debugText);
		// With no puzzle of the week, its selector is destroyed. Otherwise the puzzle is marked
		// free and the selector is named after the puzzle ID.
		if (puzzleData == null)
        {
			if (puzzleOfTheWeekSelector != null) Destroy(puzzleOfTheWeekSelector.gameObject);
        }
        else
        {
			puzzleData.isFree = true;
			StartCoroutine(puzzleOfTheWeekSelector.Initialize(puzzleData, null));
			puzzleOfTheWeekSelector.name = puzzleOfTheWeekSelector.puzzleData.id;
		}

		PuzzlesCategorySelectorUI element = null;
		for (int i = 0; i < GameManagerAppPuzzles.PuzzlesData.categories.Length; i++)
		{
			element = Instantiate<PuzzlesCategorySelectorUI>(categorySelectorPrefab);
			element.transform.SetParent(content);
			element.transform.localScale = Constants.Vectors.One;
			element.transform.localPosition = Constants.Vectors.Zero;
			element.Initialize(GameManagerAppPuzzles.PuzzlesData.categories[i], debugText);
			element.UpdateIsNewUI();
			element.UpdateIsAvailableUI(debugText);
		}

		categorySelectorScroller.gameObject.SetActive(true);
		// No stored category ID means the scroller opens the category menu when it is ready.
		if (string.IsNullOrEmpty(Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID))
		{
			categorySelectorScroller.InitScroller(OpenSelectCategoryMenu);
		}
		else
		{
			// The first category whose ID equals the stored one is chosen. If none matches,
			// `CurrentCategory` keeps whatever value it had, and the branch below picks the menu
			// based on that.
			for (int i = 0; i < GameManagerAppPuzzles.PuzzlesData.categories.Length; i++)
			{
				if (GameManagerAppPuzzles.PuzzlesData.categories[i].id.Equals(Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID))
				{
					CurrentCategory = GameManagerAppPuzzles.PuzzlesData.categories[i];
					break;
				}
			}

			categorySelectorMenu.gameObject.SetActive(true);
			if (CurrentCategory != null)
			{
				categorySelectorScroller.InitScroller(OpenSelectPuzzleMenuWithoutTweeningCategoryOut);
			}
			else
			{
				categorySelectorScroller.InitScroller(OpenSelectCategoryMenu);
			}
		}
	}

	/// <summary>
	/// Clears old puzzle elements and starts closing the other panels. New elements are built while
	/// those panels shrink, and the menu is shown only after the flag confirms the shrink is done.
	/// </summary>
	IEnumerator AssignAddressablePuzzlesCR()
	{
		Transform content = puzzleSelectorScroller.scrollRect.content;
		for (int i = content.childCount - 1; i >= 0; i--)
		{
			Destroy(content.GetChild(i).gameObject);
		}
		CloseSelectGameModeMenu();
		CloseSelectCategoryMenu();

		PuzzleSelectionImageSelector element = null;
		if (CurrentCategory != null)
		{
			for (int i = 0; i < CurrentCategory.puzzles.Length; i++)
			{
				element = Instantiate<PuzzleSelectionImageSelector>(puzzleSelectorPrefab);
				// Each element is kept at zero scale far from view while its `Initialize`
				// coroutine runs. Yielding on that coroutine initializes the puzzles one after
				// another in array order.
				element.transform.localScale = Constants.Vectors.Zero;
				element.transform.localPosition = Constants.Vectors.Far * 99999;
				element.transform.SetParent(content);
				yield return element.Initialize(CurrentCategory.puzzles[i], null);
				element.name = element.puzzleData.id;
			}
		}

		while (!m_scaleTweenersIsZero)
			yield return null;

		ScenesManager.Instance.FadeOut();

		puzzleSelectorMenu.gameObject.SetActive(true);
		goToCategorySelectionMenu.gameObject.SetActive(true);

		// Passes `TweenPuzzlesElementsScaleToOne` as the callback, so the elements grow in only
		// once the scroller has been set up.
		puzzleSelectorScroller.InitScroller(TweenPuzzlesElementsScaleToOne);
	}

	void TweenPuzzlesElementsScaleToOne()
	{
		Transform content = puzzleSelectorScroller.scrollRect.content;
		float delay = 0.01f;
		for (int i = 0; i < content.childCount; i++)
		{
			content.GetChild(i).transform.localScale = Constants.Vectors.Zero;
			content.GetChild(i).DOScale(1f, 0.25f).SetDelay(delay).SetEase(Ease.InOutSine);
			delay += 0.125f;
		}

		TweenBackgroundAndProps(false, true, false);
	}



	/// <summary>
	/// Each flag selects which stage's visuals fade to alpha 1, while the others fade to 0 over 0.5
	/// s. The category background is shared by the puzzle and category stages. For example,
	/// `(false, true, false)` shows the category background and puzzle details and hides the
	/// game-mode and category details.
	/// </summary>
	void TweenBackgroundAndProps(bool inGameMode, bool inPuzzles, bool inCategory)
	{
		float alpha = inGameMode ? 1f : 0f;
		for (int i = 0; i < gameModeSelectorDetailsSR.Length; i++)
			gameModeSelectorDetailsSR[i].DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);
		for (int i = 0; i < gameModeSelectorDetailsSVG.Length; i++)
			gameModeSelectorDetailsSVG[i].DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);
		gameModeSelectorBackground.DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);

		alpha = inPuzzles || inCategory ? 1f : 0f;
		categorySelectorBackground.DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);

		alpha = inPuzzles ? 1f : 0f;
		for (int i = 0; i < puzzleDetailsSVG.Length; i++)
			puzzleDetailsSVG[i].DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);

		alpha = inCategory ? 1f : 0f;
		for (int i = 0; i < categoryDetailsSVG.Length; i++)
			categoryDetailsSVG[i].DOFade(alpha, 0.5f).SetEase(Ease.InOutSine);
	}

	/// <summary>
	/// Appends to the on-screen debug text when one is assigned, joined with an arrow separator.
	/// Otherwise the message is dropped.
	/// </summary>
	void Log(string message)
	{
		if (debugText)
		{
			debugText.text += message + "   --> ";
		}
	}
}
}
