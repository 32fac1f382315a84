using UnityEngine;

namespace CR
{
    /// <summary>
    /// The diggable ground (cache) a PNJ truck carries: its pieces are dug out one by one.
    /// </summary>
    public class DynamicGroundMesh : MonoBehaviour
    {
        public string[] eatGroundSounds;

        /// <summary>
        /// Fills the cache again: every dug-out piece is back.
        /// </summary>
        public void ResetGround()
        {
            foreach (Transform piece in transform)
                piece.gameObject.SetActive(true);
        }
    }
}
