using UnityEngine;

namespace CR
{
    /// <summary>
    /// Controller on the root of the Roadworks_Destroyer minigame scene.
    /// </summary>
    public class DestroyerSceneController : MonoBehaviour
    {
    }
}
