using UnityEngine;

namespace CR
{
    /// <summary>
    /// A wheel of a digging PNJ truck.
    /// </summary>
    public class DigginWheel : MonoBehaviour
    {
        public WheelJointCarMovement carScript;
    }
}
