/*
 * Plays this object's particle system when the player-distance manager starts updating it, and
 * stops it when updating ends. It registers in Start and unregisters in OnDestroy. OnUpdate does
 * nothing, and the other members only store the state the interface requires.
 */
using UnityEngine;

namespace DORVEVO
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticlesPlayOnPlayerDistance : MonoBehaviour, Manager.IUpdateDependsOnPlayerDistance
    {

        float m_distanceFromPlayer;
        bool m_updating;
        ParticleSystem particles;
        public void Start()
        {
            // RequireComponent ensures this lookup finds a ParticleSystem on the object.
            particles = GetComponent<ParticleSystem>();
            Manager.UpdateOnPlayerDistanceManager.AddListener(this);
        }

        public void OnDestroy()
        {
            Manager.UpdateOnPlayerDistanceManager.RemoveListener(this);
        }

        public void OnStartUpdating()
        {
            particles.Play();
        }

        public void OnEndedUpdating()
        {
            // Default Stop halts emission and lets live particles finish.
            particles.Stop();
        }

        public void OnUpdate()
        {
        }

        public void SetCurrentDistance(float distance)
        {
            m_distanceFromPlayer = distance;
        }

        public float CurrentDistanceFromPlayer()
        {
            return m_distanceFromPlayer;
        }

        public void SetUpdating(bool update)
        {
            m_updating = update;
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        public Transform Transform()
        {
            return transform;
        }
    }
}
