/*
 * In each LateUpdate, snaps this object to the player's position, skipping frames where the player
 * controller's Transform is unset or destroyed.
 */
using UnityEngine;

namespace DORVEVO
{
    public class SetPositionSameAsPlayer : MonoBehaviour
    {
        void LateUpdate()
        {
            if (DORVEVO.Manager.PlayerController.Transform)
            {
                transform.position = DORVEVO.Manager.PlayerController.Transform.position;
            }
        }
    }
}
