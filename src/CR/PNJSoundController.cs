/*
 * Plays a sound from the PNJManagerRoadworks singleton's pnjInfo one second after this object's
 * collider first enters the screen; isInEnding picks the ending entry sound over the normal one.
 */
using CR;
using CR.Managers;
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;

namespace CR
{
	[RequireComponent(typeof(Collider2D))]
	public class PNJSoundController : MonoBehaviour {
		bool enterSounPlayed;
	    public bool isInEnding;
	    // Use this for initialization
	    void Start () {
			enterSounPlayed = false;
		}
		
		// Update is called once per frame
		void Update () {
			if (!enterSounPlayed && ScreenInfo.IsInsideScreen(transform, GetComponent<Collider2D>().bounds, true)) {
				Invoke ("PlayOnEnterScreenSound", 1f);
				// Set right away so the delayed Invoke is scheduled only once.
				enterSounPlayed = true;
			}
		}

		void PlayOnEnterScreenSound(){
	        if(!isInEnding)
	    		SoundManager.PlaySound (Singleton<PNJManagerRoadworks>.Instance.pnjInfo.onEnterScreenSound);
	        else
	            SoundManager.PlaySound(Singleton<PNJManagerRoadworks>.Instance.pnjInfo.onEndingEnterSound);
	    }
	}
}
