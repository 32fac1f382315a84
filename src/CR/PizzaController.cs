using UnityEngine;

namespace CR
{
    /// <summary>
    /// Controller of the Roadworks_Pizza minigame scene; its bite sounds play as the pizza is eaten.
    /// </summary>
    public class PizzaController : MonoBehaviour
    {
        public string[] pizzaBiteSounds;
    }
}
