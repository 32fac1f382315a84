/*
 * Pops in the child sprite after a short delay. Start records the sprite's authored scale, sets it
 * to zero and tweens it back to that scale over animationTime after waiting delay seconds (by
 * default 0.25 s after 0.15 s).
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;

namespace FENROREX {

    public class ABCRoadLineController : MonoBehaviour {

        public float delay = 0.15f;
        public float animationTime = 0.25f;

        private void Start() {
            var spriteRend = GetComponentInChildren<SpriteRenderer>();
            var localScale = spriteRend.transform.localScale;
            spriteRend.transform.localScale = Vectors.Zero;
            spriteRend.transform.DOScale(localScale, animationTime).SetEase(Ease.OutSine).SetDelay(delay);
        }
    }
}
