/*
 * Tests whether a touch lies outside a horizontal screen band given in percentages, caching and
 * logging the answer.
 */
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;

namespace CR
{
	public class DesactivateInteractableOnScreenLimits : MonoBehaviour
	{
		//Vars
	    private bool isOutsideScope;


		[Range(0f, 100f)]
	    public float minXPos = 30f;
		[Range(0f, 100f)]
		public float maxXPos = 70f;


	    public bool IsOutsideScope(Vector3 touchPos)
	    {
	        float xPosInPorcentage = ScreenInfo.GetXScreenPositionInPorcentage(touchPos, false);
	        // Both bounds are exclusive: with 30 and 70, exactly 30% counts as outside.
	        isOutsideScope = !(xPosInPorcentage < maxXPos && xPosInPorcentage > minXPos);

	        DebugManager.Log("Interactable Touched is in screen scope: " + !isOutsideScope);
	        return isOutsideScope;
	    }

	}
}
