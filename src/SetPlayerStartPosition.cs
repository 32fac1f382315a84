/*
 * Moves the player to this object's position at scene start, or defers that until the
 * PlayerController singleton reports that it is initialized. It then sets the player's scale,
 * activates it, resets movement state, and repeatedly asks BackgroundParallax to reposition its
 * loop pieces.
 */
using System.Collections;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;

public class SetPlayerStartPosition : MonoBehaviour {
    public bool setCarlStartScale;
    public bool allowPlayerMovementOnStart = true;
    public Vector3 startScale = Vector3.one;

    /// <summary>
    /// This records whether the handler was subscribed, so that OnDestroy only unsubscribes when it
    /// actually subscribed.
    /// </summary>
    bool addedToAction;

    void Start() {
        if (DORVEVO.Manager.PlayerController.Transform != null) {
            addedToAction = false;
            SetPlayerToStartPosition();
        }
        else {
            addedToAction = true;
            // The handler stays subscribed until OnDestroy, so every initialization event raised
            // while this object lives repeats the placement.
            Singleton<DORVEVO.Manager.PlayerController>.OnInitializedSingleton += SetPlayerToStartPosition;
        }
    }

    void OnDestroy() {
        if (addedToAction) {
            Singleton<DORVEVO.Manager.PlayerController>.OnInitializedSingleton -= SetPlayerToStartPosition;
        }
    }

    public void SetPlayerToStartPosition() {
        ConsoleProDebug.LogToFilter("Setting Player Position: " + transform.position.ToString(), "Player");
        DORVEVO.Manager.PlayerController.Transform.position = transform.position;
        

        if (setCarlStartScale) {
            DORVEVO.Manager.PlayerController.Instance.gameObject.transform.localScale = startScale;
        }
        else {
            // Without the flag, the scale is forced to Constants.Vectors.One so that no earlier
            // scale carries over.
            DORVEVO.Manager.PlayerController.Instance.gameObject.transform.localScale = ELLEDEX.Constants.Vectors.One;
        }

        DORVEVO.Manager.PlayerController.Instance.gameObject.SetActive(true);

        // Movement resets are skipped entirely when no movement component is registered.
        if(DORVEVO.Manager.PlayerController.Movement != null) {
            DORVEVO.Manager.PlayerController.Movement.ResetRotation();
            DORVEVO.Manager.PlayerController.Movement.ResetTouchPosition();
            DORVEVO.Manager.PlayerController.Movement.ResetTargetSpeed();
            
            DORVEVO.Manager.PlayerController.Movement.AllowTouchMovement = allowPlayerMovementOnStart;

            ConsoleProDebug.LogToFilter("Reseting Movement. Movement Allowed: " + allowPlayerMovementOnStart, "Player");
        }



        // The coroutine runs on this object, so destroying it stops the repositioning.
        StartCoroutine(RepositionLoopPieces());
    }

    IEnumerator RepositionLoopPieces() {
        var wfs = new WaitForSeconds(0.1f);
        yield return wfs;

        var backgroundParallax = FindObjectOfType<BackgroundParallax>();
        //wait at the start because there might have been some repositioning on the start
        if (!backgroundParallax){
            yield break;
        }

        //try to reposition it for a couple of times
        int times = 0;
        // After the initial 0.1-second wait there are up to 10 calls spaced 0.1 seconds apart,
        // reusing one WaitForSeconds instance, with the last call at about 1.0 seconds.
        while (times < 10) {
            // Stops if the parallax object is destroyed partway through the loop.
            if (!backgroundParallax) {
                yield break;
            }
            backgroundParallax.RepositionLoopPieces();
            times++;

            yield return wfs;
        }
    }
}
