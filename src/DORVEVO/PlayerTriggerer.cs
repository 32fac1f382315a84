using DORVEVO.Manager;
using UnityEngine;

namespace DORVEVO {
#if UNITY_EDITOR
    [ExecuteAlways]
#endif

    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(CircleCollider2D))]
    public class PlayerTriggerer : MonoBehaviour {
        private const int TriggersLayer = 9;
        private const int ActiveTriggersLayer = 10;
        private const int SecondActiveTriggerToExitLayer = 12;

        [HideInInspector]
        public CircleCollider2D CircleCollider;

        private void Start() {
            CircleCollider = GetComponent<CircleCollider2D>();
        }

        private void OnTriggerEnter2D(Collider2D collider) {
            if(collider.gameObject.layer.Equals(TriggersLayer)) {
                var _trigger = collider.gameObject.GetComponent<SpineAnimationBase>();
                if(!_trigger) {
                    _trigger = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (!_trigger) {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                _trigger.LaunchPasiveAnimation();
            }
            else if (collider.gameObject.layer.Equals(ActiveTriggersLayer)) {
                var _trigger = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!_trigger) {
                    _trigger = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (!_trigger) {
                    Debug.LogError("no spine animation component attached to trigger: "+ collider.gameObject.name, collider.gameObject);
                    return;
                }
                if(_trigger.activeAnimationLaunched || PlayerController.Animation.InSpectatorMode) {
                    return;
                }

                PlayerController.Animation.ShowEnteredActiveAnimationZone();
                _trigger.StartCountingForPrimaryAnimation();
            }            
        }

        private void OnTriggerExit2D(Collider2D collider) {
            if (collider.gameObject.layer.Equals(ActiveTriggersLayer)) {
                PlayerController.Animation.HideEnteredActiveAnimationZone(true);
                var _trigger = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!_trigger) {
                    _trigger = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (!_trigger) {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                _trigger.StopCountingForPrimaryAnimation();
                if(!_trigger.useSecondTriggerToExit) {
                    _trigger.activeAnimationLaunched = false;
                }
            }
            else if(collider.gameObject.layer.Equals(SecondActiveTriggerToExitLayer)) {
                var _trigger = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!_trigger) {
                    _trigger = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (!_trigger) {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                if (_trigger.useSecondTriggerToExit) {
                    _trigger.activeAnimationLaunched = false;
                    _trigger.ResetAnimationToFirstLoopIdle();
                }
            }
        }
    }
}
