/*
 * In each LateUpdate, copies the main camera's x and y onto this object while keeping its own z.
 */
using UnityEngine;

namespace DORVEVO
{
    public class PositionSameAsCamera : MonoBehaviour
    {
        Vector3 pos;

        void Start()
        {
            pos = transform.position;
        }

        void LateUpdate()
        {
            pos = Camera.main.transform.position;
            pos.z = transform.position.z;
            transform.position     = pos;
        }
    }
}
