/*
 * Drives the alpha of a SkeletonGraphic from a slider or from SetAlpha. Update applies it, also in
 * edit mode, and writes the color only when alpha has changed since the last write.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

namespace JALRITO
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(SkeletonGraphic))]
    public class SkeletonGraphicAlphaController : MonoBehaviour
    {
        [Range(0, 1)]
        [SerializeField]
        private float alpha = 1;
        /// <summary>
        /// Starts equal to alpha, so nothing is written until alpha first differs from 1.
        /// </summary>
        private float m_lastAlpha = 1;

        public bool updateColor = false;

        private Renderer rend;
        private SkeletonGraphic skeleton;


        private Color color = Color.white;

        private void OnEnable()
        {
            skeleton = GetComponent<SkeletonGraphic>();
            color = skeleton.color;
        }

        void Update()
        {
            if (skeleton == null)
                skeleton = GetComponent<SkeletonGraphic>();

            if (skeleton == null)
                return;

            if (m_lastAlpha != alpha)
            {
                // With updateColor, RGB is re-read so tint changes made elsewhere are kept;
                // otherwise the color cached in OnEnable overwrites them.
                if (updateColor)
                {
                    color = skeleton.color;
                }
                color.a = alpha;
                skeleton.color = color;
                m_lastAlpha = alpha;
            }
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public float GetAlpha()
        {
            return alpha;
        }
    }
}
