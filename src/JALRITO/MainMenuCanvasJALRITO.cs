/*
 * Pulses the play button and opens the game selection scene when it is clicked.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ELLEDEX;

namespace JALRITO
{
	public class MainMenuCanvasJALRITO : MonoBehaviour 
	{
		public Button playButton;

		void Start()
        {
			// Loops forever (-1), yoyoing between full scale and 75% of it over 0.8 seconds each
			// way.
			playButton.transform.DOScale(playButton.transform.localScale * 0.75f, 0.8f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

			playButton.onClick.AddListener(OnPlayButtonClicked);
		}

		void OnPlayButtonClicked()
        {
			ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, false, true, false);
		}
	}
}
