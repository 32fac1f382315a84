using UnityEngine;

namespace CR
{
    /// <summary>
    /// Controller on the root of the Roadworks_Destroyer minigame scene; its sounds play when a
    /// falling platform lands.
    /// </summary>
    public class DestroyerSceneController : MonoBehaviour
    {
        public string[] platformTouchedGroundSounds;
    }
}
