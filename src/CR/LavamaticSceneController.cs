using UnityEngine;

namespace CR
{
    /// <summary>
    /// Controller on the root of the Roadworks_Lavomatic (carwash) scene: the shower sound, where the
    /// shower may be used and the roll cleaner that holds the dirt bubbles.
    /// </summary>
    public class LavamaticSceneController : MonoBehaviour
    {
        public string showerSound;
        public RollCleaner rollCleaner;

        [Tooltip("Touches inside this zone steer the shower (anywhere when none).")]
        public Collider2D showerZone;

        public bool AllowInteraction(Vector3 worldPos)
        {
            if (showerZone == null)
                return true;

            worldPos.z = showerZone.bounds.center.z;
            return showerZone.enabled && showerZone.bounds.Contains(worldPos);
        }
    }
}
