using UnityEngine;

namespace CR
{
    /// <summary>
    /// Controller of the Roadworks_Pizza minigame scene.
    /// </summary>
    public class PizzaController : MonoBehaviour
    {
    }
}
