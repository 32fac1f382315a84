using System.Collections;
using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// A burst of sparks: restarts every particle system on this object and its children. A pooled
    /// burst goes back to its pool once the longest system is done.
    /// </summary>
    public class SparkParticles : MonoBehaviour
    {
        public void Play(bool pooled)
        {
            float longest = 0f;
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                system.Play(false);
                longest = Mathf.Max(longest, system.main.duration + system.main.startLifetime.constantMax);
            }

            if (pooled)
            {
                StopAllCoroutines();
                StartCoroutine(ReleaseAfter(longest));
            }
        }

        IEnumerator ReleaseAfter(float time)
        {
            yield return new WaitForSeconds(time);
            UnityPooler.GameObjectPool.Release(gameObject);
        }
    }
}
