/*
 * One of a group of difficulty toggles. On start it reflects the game manager's current
 * difficulty. On click it deselects the buttons in `otherButtons`, writes its own difficulty to
 * the manager, enlarges itself and tints every game-mode button's frame with `difficultyColor`.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;
using CCPUZZLES.Managers;

namespace CCPUZZLES
{
	[RequireComponent(typeof(Button))]
	public class PuzzlesSelectGameDifficultyButton : MonoBehaviour
	{
		public GameDifficulty difficulty;

		public RectTransform selectedBackground;
		public PuzzlesSelectGameDifficultyButton[] otherButtons;
		public PuzzlesSelectGameModeButton[] gameModeSelectors;
		public float difficultySelectedScale = 1.2f;
		public Color difficultyColor = new Color(1f, 1f, 1f, 1f);

		void Start()
		{
			// If none are assigned in the inspector, every `PuzzlesSelectGameModeButton` in the
			// scene is used.
			if (gameModeSelectors == null || gameModeSelectors.Length <= 0)
			{
				gameModeSelectors = FindObjectsOfType<PuzzlesSelectGameModeButton>();
			}

			if (Singleton<GameManagerAppPuzzles>.Instance.CurrentDifficulty == difficulty)
			{
				SelectDifficulty();
			}
			else
			{
				SetNotSelected();
			}

			GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		}

		void OnButtonClicked()
		{
			for (int i = 0; i < otherButtons.Length; i++)
			{
				otherButtons[i].SetNotSelected();
			}

			SelectDifficulty();
		}

		/// <summary>
		/// Scales the button by `difficultySelectedScale`, for example 1.2 of normal size. Moving
		/// it to last sibling makes UI layout draw it over its neighbours.
		/// </summary>
		void SelectDifficulty()
		{
			Singleton<GameManagerAppPuzzles>.Instance.CurrentDifficulty = difficulty;

			if (selectedBackground)
			{
				selectedBackground.gameObject.SetActive(true);
			}
			transform.localScale = Constants.Vectors.One * difficultySelectedScale;

			for (int i = 0; i < gameModeSelectors.Length; i++)
			{
				gameModeSelectors[i].SetDifficultyFeedback(difficultyColor);
			}

			transform.SetAsLastSibling();
		}

		/// <summary>
		/// Restores normal scale and hides the highlight, but leaves the stored difficulty alone.
		/// </summary>
		public void SetNotSelected()
		{
			if (selectedBackground)
			{
				selectedBackground.gameObject.SetActive(false);
			}

			transform.localScale = Constants.Vectors.One;
		}
	}
}
