/*
 * Places an ingredient sprite at a random angle and spot, and can fly it in. Start gives the
 * object a random z rotation and picks a point within randomUnitCircle of the center. When
 * animateOnStart is set, the child sprite starts invisible at startDistance along the rotated
 * right axis. It then fades in over a third of startTweenTime while it moves to that point and
 * spins a full turn over startTweenTime. Otherwise the sprite is placed at the point at once.
 */
using DG.Tweening;
using ELLEDEX;
using MM.Constants;
using UnityEngine;

namespace FENROREX {

    public class ABCInstantiatePizzaIngredient : MonoBehaviour {

        private SpriteRenderer spriteRend;
        public bool animateOnStart = true;
        public float randomUnitCircle = 0.2f;

        public float startDistance = 5.0f;

        public float startTweenTime = 0.5f;

        // Use this for initialization
        private void Start() {
            spriteRend = GetComponentInChildren<SpriteRenderer>();
            Vector3 eulers = Vectors.Zero;
            eulers.z = DataManager.GetRandomRange(0, 360);
            transform.eulerAngles = eulers;
            Vector3 pos = UnityEngine.Random.insideUnitCircle * randomUnitCircle;
            if (animateOnStart) {
                eulers = spriteRend.transform.eulerAngles;
                eulers.z += 360;
                spriteRend.transform.localPosition = transform.right * startDistance;
                spriteRend.color = Colors.Invisible;
                // With the default 0.5 s, the fade takes about 0.17 s, so the sprite is fully
                // visible well before it arrives.
                spriteRend.DOFade(1, startTweenTime / 3).SetEase(Ease.InOutSine);
                spriteRend.transform.DOLocalMove(pos, startTweenTime).SetEase(Ease.InOutSine);
                spriteRend.transform.DORotate(eulers, startTweenTime, RotateMode.FastBeyond360);
            } else {
                spriteRend.transform.position = pos;
            }
        }
    }
}
