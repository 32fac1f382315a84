using UnityEngine;

namespace CR
{
    /// <summary>
    /// The diggable ground (cache) a PNJ truck carries.
    /// </summary>
    public class DynamicGroundMesh : MonoBehaviour
    {
        public string[] eatGroundSounds;

        /// <summary>
        /// Fills the cache again (nothing digs it out yet, so it is always full).
        /// </summary>
        public void ResetGround()
        {
        }
    }
}
