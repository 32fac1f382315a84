using UnityEngine;

namespace CR
{
    /// <summary>
    /// Hit handling of a truck's body.
    /// </summary>
    public class CarBodyCollision : MonoBehaviour
    {
    }
}
