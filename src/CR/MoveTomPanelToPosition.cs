/*
 * Slides a UI panel up into the anchored position it was laid out at, then optionally keeps it
 * rocking.
 */
using ELLEDEX;
using UnityEngine;

namespace CR
{
	public class MoveTomPanelToPosition : MonoBehaviour
	{
		public bool constantRotation = true;

		public float tweenTime = 1.5f;

		public float delay = 2f;

		private void Awake()
		{
		}

		private void Start()
		{
			RectTransform rectTransform = base.GetComponent<RectTransform>();
			Vector3 targetPosition = rectTransform.anchoredPosition;
			// Only y is hidden and x is kept, so the panel rises straight up from -285 once delay
			// seconds have passed.
			Vector3 hiddenPosition = new Vector3(rectTransform.anchoredPosition.x, -285f, 0f);
			rectTransform.anchoredPosition = hiddenPosition;
			Tween.Launch(LeanTween.move(rectTransform, targetPosition, this.tweenTime).setDelay(this.delay).setEaseInOutSine(), delegate
			{
				if (this.constantRotation)
				{
					// Rocks 4 degrees past the z rotation read when the slide ends, ping-ponging
					// forever.
					Tween.Launch(LeanTween.rotateZ(base.gameObject, base.transform.eulerAngles.z + 4f, 0.8f).setLoopPingPong(-1).setEaseInOutSine(), null);
				}
			});
		}
	}
}
