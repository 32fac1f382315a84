/*
 * Game-mode button that, on enable, shows the selected puzzle's texture. It updates its easy,
 * medium and hard markers to match the current difficulty, and on click stores its mode and loads
 * the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;
using SVGImporter;
using CCPUZZLES.Managers;

namespace CCPUZZLES
{
	[RequireComponent(typeof(Button))]
	public class PuzzlesSelectGameModeButton : MonoBehaviour
	{
		public GameMode gameMode;
		public RawImage puzzleImage;
		public SVGImage frameImage;
		public GameObject easy;
		public GameObject medium;
		public GameObject hard;

		void Start()
		{
			GetComponent<Button>().onClick.AddListener(LoadMainGame);
		}

		void OnEnable()
		{
			if (puzzleImage == null)
			{
				// Falls back to the first `RawImage` among its children. If none exists, it logs
				// an error and skips the texture update.
				puzzleImage = GetComponentInChildren<RawImage>();

				if (puzzleImage == null)
				{
					Debug.LogError("Please assign puzzle image for piece: " + gameObject.name, gameObject);
					return;
				}
			}

			// The image is replaced only when the manager exists and has a selected texture, so
			// otherwise the existing texture stays.
			if (Singleton<GameManagerAppPuzzles>.Instance != null && Singleton<GameManagerAppPuzzles>.Instance.SelectedPuzzleTexture != null)
			{
				puzzleImage.texture = Singleton<GameManagerAppPuzzles>.Instance.SelectedPuzzleTexture;
			}
		}

		/// <summary>
		/// At most one marker is active: the one equal to the current difficulty. Unassigned
		/// markers are skipped.
		/// </summary>
		public void SetDifficultyFeedback()
		{
			GameDifficulty difficulty = Singleton<GameManagerAppPuzzles>.Instance.CurrentDifficulty;

			if (easy) easy.SetActive(difficulty == GameDifficulty.Easy);
			if (medium) medium.SetActive(difficulty == GameDifficulty.Medium);
			if (hard) hard.SetActive(difficulty == GameDifficulty.Hard);
		}

		public void SetDifficultyFeedback(Color color)
		{
			if (frameImage)
			{
				frameImage.color =color;
			}

			SetDifficultyFeedback();
		}

		void LoadMainGame()
		{
			Singleton<GameManagerAppPuzzles>.Instance.CurrentGameMode = gameMode;

			Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("CC_Puzzles_Game");
		}
	}
}
