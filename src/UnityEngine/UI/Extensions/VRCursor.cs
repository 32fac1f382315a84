/*
 * Moves this object with the mouse, scaled by xSens and ySens with y shifted down by one.
 * Publishes the position to VRInputModule and forwards trigger enter, trigger exit and left clicks
 * on the touched collider to it.
 */
using System.Xml.Serialization;


namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour 
	{

		public float xSens ;
		public float ySens ;
		void Update () 
		{
			Vector3 pos ;

			pos.x = Input.mousePosition.x * xSens;
			pos.y = (Input.mousePosition.y * ySens - 1) ;

			pos.z = transform.position.z ;

			transform.position = pos ;

			VRInputModule.cursorPosition = transform.position ;



			if(Input.GetMouseButtonDown(0))
			{
				if(currentCollider)
				{
					VRInputModule.PointerSubmit(currentCollider.gameObject) ;
				}
			}
		}

		Collider currentCollider ;
		void OnTriggerEnter(Collider other) 
		{
			VRInputModule.PointerEnter(other.gameObject) ;
			currentCollider = other ;
		}
		void OnTriggerExit(Collider other) 
		{
			VRInputModule.PointerExit(other.gameObject) ;
			// Leaving a collider other than the current one keeps the current one.
			if(currentCollider == other)
			{
				currentCollider = null;
			}
		}
	}
}
