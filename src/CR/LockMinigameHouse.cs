using UnityEngine;
using System.Collections;
using CR.Managers;
using JALRITO.Managers;
using ELLEDEX;
using ELLEDEX.IAP;

namespace CR {
    // Responsible to lock a house by active versus premium state
    // Locks a sprite render and the house trigger and sets the color of a material
    public class LockMinigameHouse : MonoBehaviour {

        #region Public variables
        public Transform spineTransform;
        public Color32 lockedColor;
        public SpriteRenderer lockSprite;
        //Not sure how, but it has to be a Collider2D because in the touch manager we are checking for hit.collider
        //and that's the way that works
        public Collider2D triggerAnimation;
        #endregion

        #region Methods
        /// <summary>
        /// A coroutine Start waits one frame before reading premium state, so other components can
        /// set it up first.
        /// </summary>
        private IEnumerator Start() {

            IAPEvraLioWorld.OnSubscribed += SetIAPState;

            lockSprite.enabled = false;

            yield return null;

            SetIAPState();

        }

        private void OnDestroy() {
            // This unsubscribes a handler that is never subscribed in this class; removing an
            // absent delegate has no effect.
            IAPManager.OnProductBoughtCallbackString -= SetIAPState;
		    IAPEvraLioWorld.OnSubscribed -= SetIAPState;
        }

        //------------------------------------------------------
        // SetIAPState()
        //------------------------------------------------------
        private void SetIAPState() {
            SetIAPState(string.Empty);
        }

        //------------------------------------------------------
        // SetIAPState()
        //------------------------------------------------------
        private void SetIAPState(string name) {
            if (DataRoadworks.IsPremiumUser) {
                // Accessing .material creates a per-renderer material instance, so the tint
                // affects only this house.
                spineTransform.GetComponent<MeshRenderer>().material.SetColor("_Color", ELLEDEX.Constants.Colors.White);
                triggerAnimation.enabled = true;
                lockSprite.enabled = false;

                // Requires a LoadSceneOnClickCR on the same object; premium players enter directly
                // while others get the purchase check.
                transform.GetComponent<LoadSceneOnClickCR>().checkInapForPopup = false;
            }
            else {
                spineTransform.GetComponent<MeshRenderer>().material.SetColor("_Color", lockedColor);
                triggerAnimation.enabled = false;
                lockSprite.enabled = true;

                transform.GetComponent<LoadSceneOnClickCR>().checkInapForPopup = true;
            }

        }
        #endregion
    }
}
