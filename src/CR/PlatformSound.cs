using ELLEDEX;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// plays sound when platform touches ground
    /// </summary>
    public class PlatformSound : MonoBehaviour
    {
        private DestroyerSceneController destroyer;
        public bool alreadyPlayed;
        public float distToGround = 100f;

        void Start()
        {
            destroyer = transform.root.GetComponent<DestroyerSceneController>();

            if (!destroyer)
                destroyer = FindObjectOfType<DestroyerSceneController>();

            //find the ground and set up after which distance the sound should be played
            var groundCollider = GameObject.Find("ground collider");


            if (groundCollider)
            {
                // Height above the ground at start; only platforms placed more than 3.5 units
                // above it play the landing sound.
                distToGround = Mathf.Abs(transform.position.y - groundCollider.transform.position.y);
            }

        }

        void OnCollisionEnter(Collision collision)
        {
            // Layer 8 is GroundForWheels. alreadyPlayed keeps this to one sound per platform.
            if (!alreadyPlayed && distToGround > 3.5f && destroyer && collision.gameObject.layer == 8)
            {
                SoundManager.PlayRandomSound(destroyer.platformTouchedGroundSounds);
                alreadyPlayed = true;
            }
        }
    }
}
