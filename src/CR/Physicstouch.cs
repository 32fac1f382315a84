using UnityEngine;

namespace CR
{
    /// <summary>
    /// A physics prop the child can drag on the road; TouchManagerCR keeps the ones taken.
    /// </summary>
    public class Physicstouch : MonoBehaviour
    {
    }
}
