/*
 * Holds a Spine animation frozen at its first frame until the car enters this trigger, then plays
 * it once and switches to the looping idle animation after each completion. Leaving the screen or
 * being disabled rewinds and freezes it again so it replays on the next entry. If the car is
 * within 10 units horizontally at Start, it goes straight to idle.
 */
using CR.Managers;
using ELLEDEX.Functions;
using UnityEngine;
using Spine.Unity;
using Spine;

namespace CR
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class TriggerSpineAnimationCR : MonoBehaviour {
		public SkeletonAnimation spineAnimation;
		public string animationName;
		public string idleAnimationName;

		bool firstEntry = true;
		bool startDone;

		BoxCollider2D buildingBoxCol;

		void Start()
		{
			GetComponent<BoxCollider2D> ().isTrigger = true;
			if (!spineAnimation)
				spineAnimation = ComponentUtility.GetComponentInAll<SkeletonAnimation> (gameObject);

			spineAnimation.timeScale = 1;

			buildingBoxCol = spineAnimation.GetComponent<BoxCollider2D>();
			// Fires after every completed loop too, so idle is re-set each time it finishes.
			spineAnimation.state.Complete += new Spine.AnimationState.TrackEntryDelegate ((TrackEntry obj) => {

				spineAnimation.state.SetAnimation(0, idleAnimationName, true);
			});

			OnExitScreen();

			startDone = true;

			if(DataRoadworks.GetCar() != null)
			{
				if (Mathf.Abs(DataRoadworks.GetCar().transform.position.x - transform.position.x) < 10f) 
				{
					spineAnimation.timeScale = 1f;
					spineAnimation.state.SetAnimation(0, idleAnimationName, true);
					firstEntry = false;
				}
			}
		}
		
		void Update()
		{
			if(!firstEntry)
				if(buildingBoxCol != null)
					if (!ScreenInfo.IsInsideScreen (transform, buildingBoxCol.bounds, true))
	            		OnExitScreen ();
		}

		private void OnDisable()
		{
			OnExitScreen();
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			// startDone blocks entries reported before Start has frozen the animation.
			if (startDone && firstEntry && ComponentUtility.GetComponentInAll<WheelJointCarMovement>(other.gameObject))
			{
				spineAnimation.timeScale = 1f;
				firstEntry = false;
			}
		}

		void OnExitScreen()
		{
			firstEntry = true;
			spineAnimation.AnimationState.ClearTracks();
			spineAnimation.state.SetAnimation(0, animationName, false).trackTime = 0f;
			spineAnimation.timeScale = 0;
		}
	}
}
