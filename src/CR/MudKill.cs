using UnityEngine;
using ELLEDEX.Functions;

namespace CR
{
	//The mudKill script is use to kill player if he rolls into it and doesn't lift the wheel
	public class MudKill : MonoBehaviour {
		void OnTriggerEnter2D(Collider2D coll) {
			
			// Only objects on layers 20, 21 and 28 are destroyed. Other objects pass through the
			// mud.
			if(coll.gameObject.layer == 21 || coll.gameObject.layer == 20 || coll.gameObject.layer == 28)
			    Destroy (coll.gameObject);
		}
	}
}
