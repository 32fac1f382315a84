/*
 * When the player's trigger object enters this trigger, touch movement is turned off and the
 * player is tweened onto this object while spinning twice and shrinking to zero over
 * animationTime. When the shrink finishes, TeleportPlayer places it at the destination and zeroes
 * its speed ramp. After waitingTimeToReset it spins back and scales to one, and touch movement is
 * restored when the scale-up ends.
 */
using ELLEDEX;
using MM.Constants;
using UnityEngine;

namespace DORVEVO
{
    public class PlayerTeleporter : MonoBehaviour
    {
        /// <summary>
        /// Destination transform the player is placed at once it has shrunk away.
        /// </summary>
        public Transform position;

        static System.Action te;
        public float waitingTimeToReset = 1.5f;
        public float animationTime = 1f;
        private void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.Log("collision");
            // Other colliders entering the trigger are ignored.
            if (collision.gameObject.Equals(DORVEVO.Manager.PlayerController.Triggerer.gameObject))
            {
                Debug.Log("teeeleporting!");
                DORVEVO.Manager.PlayerController.Movement.AllowTouchMovement = false;
                // The move ends 0.05 s before the spin and shrink, so the player is centered
                // before it vanishes.
                ELLEDEX.Tween.Launch(LeanTween.move(DORVEVO.Manager.PlayerController.GameObject, transform.position, animationTime-0.05f), null).setEaseInOutSine();
                ELLEDEX.Tween.Launch(LeanTween.rotateAround(DORVEVO.Manager.PlayerController.GameObject, Vectors.Forward, 360 * 2, animationTime), null).setEaseInOutSine();
                ELLEDEX.Tween.Launch(LeanTween.scale(DORVEVO.Manager.PlayerController.GameObject, Vectors.Zero, animationTime), TeleportPlayer).setEaseInOutSine();
            }
        }

        void TeleportPlayer()
        {
           
            DORVEVO.Manager.PlayerController.Transform.position = position.position;
            DORVEVO.Manager.PlayerController.Movement.ResetDeltaSpeed();
            // The return spin and scale use a fixed 1 s, not animationTime.
            ELLEDEX.Tween.Launch(LeanTween.rotateAround(DORVEVO.Manager.PlayerController.GameObject, Vector3.forward, -360 * 2, 1f), null).setEaseInOutSine().setDelay(waitingTimeToReset);
            ELLEDEX.Tween.Launch(LeanTween.scale(DORVEVO.Manager.PlayerController.GameObject, Vectors.One, 1), () =>
            {
                DORVEVO.Manager.PlayerController.Movement.AllowTouchMovement = true;
            }).setEaseInOutSine().setDelay(waitingTimeToReset);
        }
    }
}
