using UnityEngine;

namespace CR
{
	public class LinePlacement : MonoBehaviour {

		private LineRenderer lineRenderer;	//The lineRenderer we use to draw the line

		public Transform[] linePoints;		//An arrey of tranform that will be the points containning the position to move the line
		/// <summary>
		/// When update is false the line keeps its last positions and Start still caches the
		/// renderer.
		/// </summary>
		public bool update = true; //the line can be fix or always move, BRING TO FALSE FOR WHEELJOINTCAR


		// Use this for initialization
		void Start () {

			lineRenderer = transform.GetComponent<LineRenderer>();

		}
	    private void LateUpdate()
	    {
	        if (!update)
	        {
	            return;
	        }
	        // The LineRenderer's positionCount must be at least linePoints.Length, otherwise
	        // SetPosition fails. Z comes from the renderer so depth stays constant.
	        for(int i = 0; i < linePoints.Length; i++)
	        {
	            
	            lineRenderer.SetPosition(i, new Vector3(linePoints[i].position.x, linePoints[i].position.y, lineRenderer.transform.position.z));
	        }

	    }
	}
}
