/*
 * Marks the parent WheelJointCarMovement as touching beton while this object collides with, or
 * overlaps as a trigger, any collider named "beton", "Beton" or "beton (1)". Enter events set
 * isTouchingBeton true and exit events set it false, each looking the component up through
 * GetComponentInParent, which also searches this object itself.
 */
using CR;
using ELLEDEX;
using UnityEngine;

namespace CR
{
	public class BetonCollision : MonoBehaviour
	{

	    void OnCollisionEnter2D(Collision2D collision)
	    {
	        if (collision.collider.name == "beton" || collision.collider.name == "Beton" || collision.collider.name == "beton (1)")
	        {
	            ELLEDEX.DebugManager.Log("beton touched");
	            // Needs a WheelJointCarMovement on this object or a parent; otherwise wheelCar is
	            // null here.
	            WheelJointCarMovement wheelCar = this.GetComponentInParent<WheelJointCarMovement>();
	            wheelCar.isTouchingBeton = true;

	        }
	    }
	    void OnCollisionExit2D(Collision2D collision)
	    {
	        if (collision.collider.name == "beton" || collision.collider.name == "Beton" || collision.collider.name == "beton (1)")
	        {

	            WheelJointCarMovement wheelCar = this.GetComponentInParent<WheelJointCarMovement>();
	            // The flag is a single bool with no count, so leaving either of two touching beton
	            // pieces clears it.
	            wheelCar.isTouchingBeton = false;

	        }
	    }



	    void OnTriggerEnter2D(Collider2D collider)
	    {
	        if (collider.name == "beton" || collider.name == "Beton" || collider.name == "beton (1)")
	        {
	            ELLEDEX.DebugManager.Log("beton touched");
	            WheelJointCarMovement wheelCar = this.GetComponentInParent<WheelJointCarMovement>();
	            wheelCar.isTouchingBeton = true;

	        }
	    }

	    void OnTriggerExit2D(Collider2D collider)
	    {
	        if (collider.name == "beton" || collider.name == "Beton" || collider.name == "beton (1)")
	        {

	            WheelJointCarMovement wheelCar = this.GetComponentInParent<WheelJointCarMovement>();
	            wheelCar.isTouchingBeton = false;

	        }
	    }
	}
}
