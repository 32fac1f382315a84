/*
 * Keeps this object centred on the main camera each frame, after camera movement. It keeps its own
 * depth and, when blockYPos is set, the height it had in Awake.
 */
using UnityEngine;

namespace DORVEVO
{
    public class CameraBackgroundFollower : MonoBehaviour
    {
        float startingY;

        public bool blockYPos = true;
        Vector3 pos = new Vector3();

        private void Awake()
        {
            startingY = transform.position.y;
        }

        private void LateUpdate()
        {
            pos = Camera.main.transform.position;
            pos.z = transform.position.z;
            if (blockYPos)
                pos.y = startingY;
            transform.position = pos;
        }
    }
}
