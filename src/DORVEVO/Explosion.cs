using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// A one-shot burst: plays every particle system on this object and its children from the start.
    /// </summary>
    public class Explosion : MonoBehaviour
    {
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.Clear();
                system.Play();
            }
        }
    }
}
