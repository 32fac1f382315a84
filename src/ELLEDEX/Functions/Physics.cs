using UnityEngine;

namespace ELLEDEX.Functions
{
public static class Physics {
	/// <summary>
	/// Uses Camera.main's depth from screenPosition.z, so z must be set away from the camera.
	/// </summary>
	public static Collider[] OverlapScreenPointToWorldPoint(Vector3 screenPosition, float radius){
		var worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
		
		return UnityEngine.Physics.OverlapSphere(worldPosition, radius);
	}

    /// <summary>
    /// Checks if theres a 2d collider at given screen position.
    /// </summary>
    /// <returns>The collider found, or null.</returns>
    /// <param name="screenPosition">Screen position.</param>
	public static Collider2D OverlapScreenPointToWorldPoint2D(Vector3 screenPosition){
        // Returns only one collider, even if several overlap that point.
        var worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

        return UnityEngine.Physics2D.OverlapPoint(worldPosition);
    }
}
}
