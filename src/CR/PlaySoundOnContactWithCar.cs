/*
 * Plays a random sound from soundNames, optionally with the PNJ event sound 0.8 s later, when a
 * qualifying collider hits this object.
 */
using CR.Managers;
using ELLEDEX;
using UnityEngine;

namespace CR
{
	public class PlaySoundOnContactWithCar : MonoBehaviour {
		public bool contactWithTool;
		public bool playEventPNJSound;
		public string[] soundNames;
		public bool onlyFirstTouch = true;
        bool isFirstTouch = true;
		float timer = 1f;

		// Use this for initialization
		void Start () {
			isFirstTouch = true;
		}
		
		// Update is called once per frame
		void Update () {
			if (timer < 10) {
				timer += Time.deltaTime;
			}
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			if(isFirstTouch)
			{
				// Qualifying means the player collider; with contactWithTool, layers 11 and 12
				// also count. && binds tighter than ||, so the two halves are separate cases.
				if (!contactWithTool && DataRoadworks.PlayerIsCollider(collision.collider) || contactWithTool && (collision.collider.gameObject.layer.Equals(11) || DataRoadworks.PlayerIsCollider(collision.collider) || collision.collider.gameObject.layer.Equals(12))) {

					if (timer >= 0.75f) {

						//Contact sound on the pnj himself
						if(playEventPNJSound)
							SoundManager.PlaySoundWithDelay (Singleton<PNJManagerRoadworks>.Instance.pnjInfo.onEventActionSound, 0.8f);
							
						//Contact sound from the brico or zone
						SoundManager.PlayRandomSound (soundNames);
					}
					// Otherwise timer restarts, so further hits stay silent until 0.75 s pass;
					// timer stops growing at 10.
					if(onlyFirstTouch) {
						isFirstTouch = false;
					}else
						timer = 0;
				}
			}
		}
		
		void OnDestroy () {

		}
	}

}
