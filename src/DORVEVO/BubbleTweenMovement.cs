/*
 * On Start, two ping-pong LeanTween loops ease the object back and forth forever; each Vector2 is
 * (seconds, distance), so (2, 2) moves it 2 units over 2 s and back.
 */
using UnityEngine;
using DG.Tweening;

namespace DORVEVO {
	public class BubbleTweenMovement : MonoBehaviour {
		public Vector2 xTimeAndDistance = new Vector2(2f, 2f);
		public Vector2 yTimeAndDistance = new Vector2(4f, 4f);

		private void Start() {
			var goalPos = transform.position;
			goalPos.x += this.xTimeAndDistance.y;
			goalPos.y += this.yTimeAndDistance.y;

			ELLEDEX.Tween.Launch(LeanTween.moveX(gameObject, goalPos.x, xTimeAndDistance.x).setEaseInOutSine().setLoopPingPong(-1), null);
			ELLEDEX.Tween.Launch(LeanTween.moveY(gameObject, goalPos.y, yTimeAndDistance.x).setEaseInOutSine().setLoopPingPong(-1), null);
		}
	}
}
