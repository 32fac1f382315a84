/*
 * Pulses an object's scale in an endless ping-pong between the scale it had at Start and a uniform
 * minScale value. When animateOnStart is set, Start records that scale and schedules Tween by name
 * through Invoke 0.34 seconds later. CancelTween stops the object's scale tweens without restoring
 * its scale.
 */
using System;
using CR.Managers;
using ELLEDEX;
using UnityEngine;

namespace CR
{
	public class BeepScale : MonoBehaviour
	{
		public bool animateOnStart = true;

		public float leanTime = 1f;

		[Range(0f, 1f)]
		public float minScale = 0.75f;

		public Vector3 startingScale;

		private System.Action onComplete;

		public LTDescr theTween;

		private void Start()
		{
			this.startingScale = base.transform.localScale;

			if (!this.animateOnStart)
			{
				return;
			}
			Invoke("LateStart", 0.34f);
		}

		private void LateStart()
		{
			this.Tween();
		}

		public void Tween()
		{
			base.transform.localScale = this.startingScale;
			// The target is Vectors.One times minScale, not a fraction of startingScale. With
			// startingScale (2,2,2) and minScale 0.75, the object swings down to 0.75 on each
			// axis.
			this.theTween = ELLEDEX.Tween.Launch(LeanTween.scale(base.gameObject, ELLEDEX.Constants.Vectors.One * this.minScale, this.leanTime).setEaseInOutSine().setLoopPingPong(-1).setDelay(.05f), null);
		}

		public void SetStartingScale()
		{
			this.startingScale = base.transform.localScale;
		}

		private void TweenAfterPlacing()
		{
			this.theTween = ELLEDEX.Tween.Launch(LeanTween.scale(base.gameObject, ELLEDEX.Constants.Vectors.One * this.minScale, this.leanTime).setEaseInOutSine().setLoopPingPong(-1), null);
		}

		public void CancelTween()
		{
			ELLEDEX.Tween.CancelTween(base.gameObject, TweenAction.SCALE, null);
			this.theTween = null;
		}
	}
}
