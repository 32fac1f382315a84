using UnityEngine;
using UnityEngine.EventSystems;

namespace CR
{
	public class ActivateEventSystemIfNone : MonoBehaviour {

		//This to activate an event system if there is none (if the scene is not loaded normally, as child of the initial scene for example)
		public GameObject evSystem;

		EventSystem[] events;

		/// <summary>
		/// The system is disabled in Awake so Start's search only finds EventSystems that already
		/// exist elsewhere.
		/// </summary>
		void Awake()
		{
			if(evSystem == null)
			{
				EventSystem childSystem = GetComponentInChildren<EventSystem>(true);
				if (childSystem != null)
					evSystem = childSystem.gameObject;
			}
			
			if(evSystem == null)
			{
				Destroy (this);
				return;
			}
			
			evSystem.SetActive (false);
		}
		
		// Use this for initialization
		void Start () {
			events = FindObjectsOfType<EventSystem>();

			// If another EventSystem exists, this whole object, including a child system, is
			// destroyed.
			if (events.Length <= 0)
				evSystem.SetActive (true);
			else
				Destroy (this.gameObject);
		}

	}
}
