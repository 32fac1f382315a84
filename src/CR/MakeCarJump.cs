/*
 * Works as a spring pad that launches the car upward. When a layer 9 collider enters, the pad
 * fetches the car through DataRoadworks, plays a random sound, applies an upward impulse of the
 * car's ressortJumpForce at the car's position, and plays the spring clip once. Lifting is
 * switched off and isJumping is set during the jump, and SetIsJumpingFalse restores both one
 * second later.
 */
namespace CR
{
    using UnityEngine;
    using ELLEDEX;
    using ELLEDEX.Functions;
    using Spine.Unity;
    using CR.Managers;

    public class MakeCarJump : MonoBehaviour
    {
        public string[] animationSounds;
        public string animationName = "ressort_on";
        private WheelJointCarMovement carScript;
        private SkeletonAnimation skeleton;

        void Start()
        {
            this.skeleton = this.transform.GetComponentInAll<SkeletonAnimation>();
        }

        void OnEnable()
        {
            // The skeleton is looked up again on every enable as well as in Start.
            this.skeleton = this.transform.GetComponentInAll<SkeletonAnimation>();
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == 9) //collider of the car
            {
                if (carScript == null)
                {
                    this.AssignCarScript();
                }
                if (carScript == null)
                {
                    return;
                }
                SoundManager.PlayRandomSound(this.animationSounds);
                this.carScript.allowLifting = false;
                this.carScript.isJumping = true;
                this.carScript.transform.GetComponent<Rigidbody2D>().AddForceAtPosition(Vector3.up * this.carScript.ressortJumpForce, this.carScript.transform.position, ForceMode2D.Impulse);
                if (this.skeleton != null)
                {
                    this.skeleton.state.SetAnimation(0, this.animationName, false);
                }
                // Invoked by name, so SetIsJumpingFalse must keep its name. A second entry within
                // the second schedules another reset.
                this.Invoke("SetIsJumpingFalse", 1f);
            }
        }


        private void AssignCarScript()
        {
            this.carScript = DataRoadworks.GetCar();
        }

        private void SetIsJumpingFalse()
        {
            this.carScript.isJumping = false;
            this.carScript.allowLifting = true;
        }
    }
}
