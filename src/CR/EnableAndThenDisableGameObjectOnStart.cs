/*
 * Turns on each listed GameObject in Awake, then turns them all off in the first Update and
 * removes itself, so they stay active for about one frame, long enough for their Awake and
 * OnEnable to run.
 */
using UnityEngine;
using CR.Managers;
using ELLEDEX;

namespace CR
{
	public class EnableAndThenDisableGameObjectOnStart : MonoBehaviour {
		
		public GameObject[] objectsToEnableAndDisable;		//An array of gameObjects that you can enable and then disable. USE TO ALWAYS INIT Singleton AT THE START

		void Awake () {
			// Null entries are skipped here and in Update.
			for (int i = 0; i < objectsToEnableAndDisable.Length; i++) {
				if (objectsToEnableAndDisable[i] != null)
	        	{
	                objectsToEnableAndDisable[i].SetActive(true);
	            }
			}
		}
		
		void Start() {
		
		}

		/// <summary>
		/// Shows the promotion canvas immediately when sales are already calculated and active;
		/// otherwise defers it by subscribing the show method to onSalesCallback.
		/// </summary>
		void GetCanvasOptions()
		{
			if(Singleton<XMLSerializationManager>.Instance == null)
				return;
			
			NotImplementedLogs.Log ("What is this??");
			if (Singleton<XMLSerializationManager>.Instance.SalesCalculated && Singleton<XMLSerializationManager>.Instance.InSales)
			{
				Singleton<XMLSerializationManager>.Instance.ShowCanvasIfInPromotionAndNotYetShowed(null);
			}else
				XMLSerializationManager.onSalesCallback += Singleton<XMLSerializationManager>.Instance.ShowCanvasIfInPromotionAndNotYetShowed;
		}

		void Update()
		{
			for (int i = 0; i < objectsToEnableAndDisable.Length; i++) {
	            if (objectsToEnableAndDisable[i])
	            {
	                objectsToEnableAndDisable[i].SetActive(false);
	            }
			}
			
			// Removes only this component, leaving the GameObject and the disabled targets in
			// place.
			Destroy (this);
		}
	}
}
