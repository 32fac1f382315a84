/*
 * Destroys its own GameObject as soon as it wakes or is enabled.
 */
using UnityEngine;

namespace CR
{
	public class DestroyOnAwake : MonoBehaviour {
	    void Awake()
	    {
	    	Destroy (this.gameObject);
	    }
	    void OnEnable()
	    {
	        Destroy (this.gameObject);
	    }
	}
}
