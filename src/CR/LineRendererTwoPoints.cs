using UnityEngine;

namespace CR
{
	[RequireComponent(typeof(LineRenderer))]
	[ExecuteInEditMode]
	public class LineRendererTwoPoints : MonoBehaviour 
	{

		#region Vars
		public Transform point1;					//The two transform to draw the line between
		public Transform point2;
		
		private LineRenderer rend;				//The lineRenderer we use to draw it
		#endregion

		void OnEnable()
		{
			rend = GetComponent<LineRenderer>();
	        // At play time missing references destroy the object. Destroy is deferred, so the line
	        // below still runs.
	        if(Application.isPlaying)
	        {
	        	if(rend == null || point1 == null || point2 == null)
	        		Destroy(this.gameObject);
	        }

	        // This throws if rend is null. RequireComponent normally guarantees a LineRenderer.
	        rend.positionCount = 2;
		}

		void Update () 
	    {
			//One of our points are Null >>  maybe because of an old version (need to revert), 
			//Or maybe because we are null because the version is not unlock,
			//Or maybe the shop is not displayed >> so it's normal to be null

			if (point1 == null || point2 == null) 
			{
	            // This warning logs every frame, including in edit mode, for as long as a point is
	            // missing.
	            Debug.LogWarning("Attention, no point1 or point2. Not updating LineRenderer positions", gameObject);
	            return;
			}

	        rend.SetPosition(0, point1.position);
	        rend.SetPosition(1, point2.position);
		}
	}
}
