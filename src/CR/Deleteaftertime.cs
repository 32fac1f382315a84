using UnityEngine;

namespace CR
{
	//Delete the gameobject after a certain amount of time
	public class Deleteaftertime : MonoBehaviour {

		public float timer = 1f;		//Time

		void Start () {

			// The timer is in seconds. A value of 0 or less destroys the object on the next Invoke
			// check.
			Invoke ("DeleteObject", timer);
		}
		
		void DeleteObject () {
			Destroy (this.gameObject);
		}
	}
}
