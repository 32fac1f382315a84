/*
 * Fakes an endless map by moving a container between start and end anchor points while the player,
 * camera and parallax are temporarily parented under it. Start finds missing anchors by tag and
 * places the container at the end point. After 0.1 seconds it parents the player, camera, parallax
 * and the pooled-object container to it. Each Update checks the camera against the middle anchor.
 * Crossing halves unparents everything and snaps the container to that half's anchor; passing
 * teleportPosition reparents everything and jumps the container to the opposite anchor, carrying
 * its children along.
 */
using DORVEVO.Manager;
using UnityPooler;
using System.Collections;
using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// Start and Update also run in the editor; Start exits at once there, so initialized stays
    /// false and Update does nothing.
    /// </summary>
    [ExecuteInEditMode]
    public class TeleportPlayerAndCamera : MonoBehaviour
    {
        [Header("References")]
        public Transform teleportPosition;
        public GameObject startPointOfMap;
        public GameObject middlePointOfMap;
        public GameObject endPointOfMap;
        public BackgroundParallax parallax;

        [Header("Editor")]
        [SerializeField] bool positionInStartMap = false;
        [SerializeField] bool positionInEndMap = false;

        [Header("Read Values")]
        public bool isInEndOfMap = false;
        public bool playerIsInSecondHalfOfMap = false;

        bool initialized = false;
        /// <summary>
        /// Start sets this to the opposite of playerIsInSecondHalfOfMap, so the first Update always
        /// takes the half-change branch.
        /// </summary>
        bool lastPlayerIsInSecondHalfOfMap = false;

        IEnumerator Start()
        {
            if (!Application.isPlaying)
                yield break;

            initialized = false;

            if (startPointOfMap == null)
            {
                startPointOfMap = GameObject.FindGameObjectWithTag("StartMapPosition");
            }

            if (endPointOfMap == null)
            {
                endPointOfMap = GameObject.FindGameObjectWithTag("EndMapPosition");
            }

            if (middlePointOfMap == null)
            {
                middlePointOfMap = GameObject.FindGameObjectWithTag("MiddleMapPosition");
            }

            if (startPointOfMap == null || endPointOfMap == null || middlePointOfMap == null)
            {
                Debug.LogError("could not find start and end points for map teleportation");
            }

            transform.position = endPointOfMap.transform.position;

            if (parallax == null)
                parallax = GetComponentInChildren<BackgroundParallax>();
            
            // The player, camera and parallax are only reparented after this 0.1 second wait.
            yield return new WaitForSeconds(.1f);

            SetPlayerAndCamAsChild(true);
            // Both values are local positions, compared after parenting so they are in this
            // container's space.
            isInEndOfMap = Singleton<MainCamera>.Instance.transform.localPosition.x > teleportPosition.localPosition.x;
            lastPlayerIsInSecondHalfOfMap = !playerIsInSecondHalfOfMap;

            // Pooled objects are placed under this container at its local origin so they move with
            // every jump.
            PoolableGameObject.SetParentedContainerParent(this.transform, true);
            PoolableGameObject.parentedContainter.localPosition = Vector3.zero;

            initialized = true;
        }

        void Update()
        {
            if (!initialized)
                return;

            playerIsInSecondHalfOfMap = Singleton<MainCamera>.Instance.transform.position.x > middlePointOfMap.transform.position.x;

            // On a half change everything is detached and the container is snapped to the new
            // half's anchor. The teleport checks wait until the next frame because of the return.
            if(playerIsInSecondHalfOfMap != lastPlayerIsInSecondHalfOfMap)
            {
                if (playerIsInSecondHalfOfMap)
                {
                    PoolableGameObject.SetParentedContainerParent(null, true);
                    SetPlayerAndCamAsChild(false);
                    transform.position = endPointOfMap.transform.position;
                    isInEndOfMap = true;
                }
                else
                {
                    PoolableGameObject.SetParentedContainerParent(null, true);
                    SetPlayerAndCamAsChild(false);
                    transform.position = startPointOfMap.transform.position;
                    isInEndOfMap = false;
                }
                lastPlayerIsInSecondHalfOfMap = playerIsInSecondHalfOfMap;
                return;
            }

            //if in second half and before teleporting and player passed the trigger point
            if (playerIsInSecondHalfOfMap && isInEndOfMap && Singleton<MainCamera>.Instance.transform.position.x > teleportPosition.position.x)
            {
                // Children are attached before the jump so they keep their offsets. Example:
                // moving the container from the end point to the start point shifts every child by
                // (start − end) in world space.
                PoolableGameObject.SetParentedContainerParent(this.transform, false);
                PoolableGameObject.parentedContainter.localPosition = Vector3.zero;

                SetPlayerAndCamAsChild(true);
                if(parallax != null)
                    parallax.PauseParallaxXTime(0.05f);

                // The jump lands the camera in the first half, flagged as no longer in the end of
                // the map, so this branch cannot repeat.
                transform.position = startPointOfMap.transform.position;
                isInEndOfMap = false;
            }
            else
            {
                //if in first half and after teleporting and player passed the trigger point
                if (!playerIsInSecondHalfOfMap && !isInEndOfMap && Singleton<MainCamera>.Instance.transform.position.x < teleportPosition.position.x)
                {
                    PoolableGameObject.SetParentedContainerParent(this.transform, false);
                    PoolableGameObject.parentedContainter.localPosition = Vector3.zero;

                    SetPlayerAndCamAsChild(true);
                    if (parallax != null)
                        parallax.PauseParallaxXTime(0.05f);

                    transform.position = endPointOfMap.transform.position;
                    isInEndOfMap = true;
                }
            }          
        }

        /// <summary>
        /// true parents to this transform and false detaches to the scene root; SetParent keeps
        /// world positions by default, so nothing moves at the moment of parenting.
        /// </summary>
        private void SetPlayerAndCamAsChild(bool child)
        {
            Transform go = child ? this.transform : null;

            PlayerController.Transform.SetParent(go);
            Singleton<MainCamera>.Instance.transform.SetParent(go);
            // Parallax is optional, as in the teleport branches.
            if (parallax != null)
                parallax.transform.SetParent(go);
        }
    }
}
