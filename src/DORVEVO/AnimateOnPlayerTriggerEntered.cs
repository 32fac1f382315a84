/*
 * Plays a one-shot scripted animation when a layer-8 collider enters this trigger or the object is
 * tapped. Animate acts as a lock: it sets animationAllowed to false, and each case hands
 * AllowAnimation to one ELLEDEX.Tween.Launch call to clear it again. Before the tween, it plays a
 * sound with the chosen pitch. It can also take a digit graphic from MapPoolableObjects. That
 * digit fades in, rises 2.5 units, fades out through FadeOutAfterTime, and is released back to the
 * pool. The enum picks which LeanTween motion runs on goToAnimate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// Start forces isTrigger on this collider, so OnTriggerEnter2D fires instead of a collision.
    /// </summary>
    [RequireComponent(typeof(CircleCollider2D))]
    public class AnimateOnPlayerTriggerEntered : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
    {
        public enum ScriptedAnimationType
        {
            Rotation, Scale, Jump, RotationAndJump, MoveForwardInCircle
        }
        public ScriptedAnimationType animationType;

        public GameObject goToAnimate;
        /// <summary>
        /// Used as the ping-pong count plus one, and -1 is passed through unchanged. So 0 gives
        /// setLoopPingPong(1), one out-and-back pass.
        /// </summary>
        [Tooltip("-1 means forever")]
        public int repeatTimes;

        /// <summary>
        /// Scale multiplier, rotation in degrees, jump height or X distance, depending on
        /// animationType.
        /// </summary>
        public float animationTargetValue = 1f;
        /// <summary>
        /// Only RotationAndJump reads this, as its jump height.
        /// </summary>
        public float secondAnimationTargetValue = 1f;

        public float animationTime = 1f;

        public bool animationAllowed = true;

        public bool showNumber;
        /// <summary>
        /// Converted to its string form as the pool key for the digit graphic.
        /// </summary>
        [Range(0, 9)]
        public int number;
        public Vector2 numberLocalPos;
        public float numberLocalScale = 1f;

        public bool inheritColor = true;
        public Color color = Color.white;
        public string soundToPlay;
        public float pitch = 1f;

        /// <summary>
        /// Latest spawned digit. FadeOutAfterTime reads it only after its wait.
        /// </summary>
        private GameObject go;
        void Start()
        {
            GetComponent<CircleCollider2D>().isTrigger = true;

            // With no target set, the component animates its own object.
            if (goToAnimate == null)
            {
                goToAnimate = gameObject;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only colliders on layer 8 start the animation.
            if ((other.gameObject.layer.Equals(8)))
            {
                Animate();
            }
        }

        public bool OnTapOnObject(Vector3 worldPos)
        {
            Animate();
            // Always reports the tap as handled, even when the lock skips the animation.
            return true;
        }

        public void Animate()
        {
            // Taps and triggers that arrive while the lock is held are ignored.
            if (animationAllowed == false) return;
            animationAllowed = false;

            SMSound snd = ELLEDEX.SoundManager.PlaySound(soundToPlay);
            // PlaySound can return null, so pitch is only set when a sound object came back.
            if (snd != null)
            {
                snd.SetPitch(pitch);
            }

            if (showNumber && MapPoolableObjects.Instance != null)
            {
                go = MapPoolableObjects.Instance.Get(number.ToString());
                // The offset is added to the world position directly, so this object's rotation
                // and scale do not affect where the digit appears.
                var pos = transform.position;
                pos.x += numberLocalPos.x;
                pos.y += numberLocalPos.y;

                go.transform.position = pos;
                go.transform.localScale = Vector3.one * numberLocalScale;

                var rend = go.GetComponent<SVGImporter.SVGRenderer>();
               
                rend.sortingLayerName = Constants.Layers.SortingLayer.Effects.ToString();
                // Uses this object's sprite colour when inheriting and a SpriteRenderer exists,
                // otherwise the colour field. Alpha starts at 0 so the digit is invisible until
                // the fade-in.
                var _color = inheritColor && GetComponent<SpriteRenderer>() != null ? GetComponent<SpriteRenderer>().color : color;
                _color.a = 0f;
                rend.color = _color;

                // Fades the digit in over 0.25 s by rewriting a captured colour copy each tween
                // step.
                LeanTween.value(0f, 1f, 0.25f).setEaseInSine().setOnUpdate((float value)=> 
                {
                    _color.a = value;
                    rend.color = _color;
                });

                // Digit lifetime factor: 0.9 for Rotation, 1.9 otherwise. With animationTime 1 and
                // Jump, the rise lasts 1.89 s, the fade-out starts at 1.64 s and ends at 1.89 s,
                // and release happens at 1.9 s.
                var _time = animationType.Equals(ScriptedAnimationType.Rotation) ? (0.5f + 0.4f) : 1f + 0.9f;

                LeanTween.moveLocalY(go, go.transform.localPosition.y + 2.5f, (_time * animationTime) - 0.01f);
                StartCoroutine(FadeOutAfterTime((_time * animationTime) - 0.26f));
                MapPoolableObjects.Instance.ReleaseAfterTime(ref go, animationTime* _time);
            }
            switch (animationType)
            {
                // Scales relative to the current scale and ping-pongs back, so the object ends at
                // its original size.
                case ScriptedAnimationType.Scale:
                    ELLEDEX.Tween.Launch(
                        LeanTween.scale(goToAnimate, goToAnimate.transform.localScale * animationTargetValue, animationTime)
                            .setEaseInOutSine().setLoopPingPong(repeatTimes == -1 ? -1 : repeatTimes + 1),
                            AllowAnimation);
                    break;

                // A single rotation with no loop, so repeatTimes is ignored and the object keeps
                // its new angle.
                case ScriptedAnimationType.Rotation:
                    ELLEDEX.Tween.Launch(
                        LeanTween.rotateAround(goToAnimate, Vector3.forward, animationTargetValue, animationTime)
                            .setEaseInOutSine(), AllowAnimation);
                    break;

                case ScriptedAnimationType.Jump:
                    ELLEDEX.Tween.Launch(
                        LeanTween.moveLocalY(goToAnimate, goToAnimate.transform.localPosition.y + animationTargetValue, animationTime)
                            .setEaseInOutSine().setLoopPingPong(repeatTimes == -1 ? -1 : repeatTimes + 1), 
                            AllowAnimation);
                    break;

                // With animationTime 1, the spin runs from 0.25 s to 2.0 s while the jump
                // ping-pongs. Only the jump's launch releases the lock.
                case ScriptedAnimationType.RotationAndJump:
                    ELLEDEX.Tween.Launch(
                        LeanTween.rotateAround(goToAnimate, Vector3.forward, animationTargetValue, animationTime * 1.75f)
                            .setDelay(animationTime / 4f)
                            .setEaseInOutSine());

                    ELLEDEX.Tween.Launch(
                        LeanTween.moveLocalY(goToAnimate, goToAnimate.transform.localPosition.y + secondAnimationTargetValue, animationTime)
                            .setEaseInOutSine().setLoopPingPong(repeatTimes == -1 ? -1 : repeatTimes + 1),
                            AllowAnimation);
                    break;

                // X moves out and back over two animationTime periods. Y rises half that distance
                // in half the time and returns, while a full -360 degree turn runs once.
                // repeatTimes is ignored here.
                case ScriptedAnimationType.MoveForwardInCircle:
                    ELLEDEX.Tween.Launch(
                        LeanTween.moveLocalX(goToAnimate, goToAnimate.transform.localPosition.x + animationTargetValue, animationTime),
                        AllowAnimation)
                        .setEaseInOutSine().setLoopPingPong(1);

                    ELLEDEX.Tween.Launch(LeanTween.moveLocalY(goToAnimate, goToAnimate.transform.localPosition.y + animationTargetValue * 0.5f, animationTime / 2f))
                        .setEaseInOutSine().setLoopPingPong(1);

                    ELLEDEX.Tween.Launch(
                       LeanTween.rotateAround(goToAnimate, Vector3.forward, -360f, animationTime).setEaseInOutSine());
                    break;
            }

            
        }

        /// <summary>
        /// Callback that reopens Animate.
        /// </summary>
        private void AllowAnimation()
        {
            animationAllowed = true;
        }

        /// <summary>
        /// Waits, then fades the digit's alpha from 1 to 0 over 0.25 s, starting from its current
        /// colour.
        /// </summary>
        IEnumerator FadeOutAfterTime(float time)
        {
            yield return new WaitForSeconds(time);

            var _rend = go.GetComponent<SVGImporter.SVGRenderer>();
            var _color = _rend.color;
            LeanTween.value(1f, 0f, 0.25f).setEaseInSine().setOnUpdate((float value) =>
            {
                _color.a = value;
                _rend.color = _color;
            });
        }
    }
}
