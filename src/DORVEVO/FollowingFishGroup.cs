/*
 * Makes a group of child fish follow the player while the player is inside a rectangular zone.
 * Start collects the FollowingFish children, gives their renderers consecutive sorting orders,
 * fixes the zone edges and registers with UpdateOnPlayerDistanceManager. When the player enters
 * the zone, OnUpdate hands each fish a free slot from the player's followingSlots; when the player
 * leaves, it frees those slots. Each update it moves and turns all fish. OnEndedUpdating zeroes
 * the targets, and OnDestroy frees any slots still held.
 */
using UnityEngine;
using UnityEngine.Events;
using DORVEVO.Manager;
using DORVEVO.Constants;
using MM.Constants;
using ELLEDEX.Functions;

namespace DORVEVO {
	public class FollowingFishGroup : MonoBehaviour, IUpdateDependsOnPlayerDistance {
		public enum MovementType {
			Horizontal,
			Vertical,
			All,
			None
		}

		#region Inspector variables
		[Header("Follow Params")]
		public MovementType movementType = MovementType.All;
		public float speed = 5f;
		/// <summary>
		/// This (start, end) pair is remapped against each fish's distance in
		/// FollowingFish.FollowTarget to give its speed factor.
		/// </summary>
		public Vector2 startAndEndDistancesToAccelerate = new Vector3(1f, 5f);

		[Header("Zone Size And Offset")]
		public Vector2 followingZoneOffset = new Vector2();
		public Vector2 followingZoneSize = new Vector2(10, 10);

		[Header("Look Params")]
		public bool lookAtTarget = true;
		public float rotationSpeed = 2.5f;

		[Header("Sine Movement (Without Fish Component)")]
		public bool useSinWave = false;
		public float sinAmplitude = 1f;
		public float sinFrequency = 1f;

		[Header("Read Values")]
		[SerializeField] private bool followTarget;
		bool m_lastFollowTarget;

		[SerializeField] private float leftLimit;
		[SerializeField] private float rightLimit;
		[SerializeField] private float topLimit;
		[SerializeField] private float bottomLimit;

		public Layers.SortingLayer sortingLayer;
		public int sortingOrderStartValue;

		[SerializeField] bool m_updating = true;
		float m_distanceFromPlayer;

		int m_currentSortingOrder;

		[SerializeField] FollowingFish[] followingFish;
		#endregion

		#region MonoBehaviour
		// Use this for initialization
		void Start() {
			followingFish = GetComponentsInChildren<FollowingFish>();
			SetFishLayers();

			// The zone edges are fixed here, so moving the group later does not move the zone; at
			// x 0 with zero offset and size 10, the limits are -5 and 5.
			rightLimit = transform.position.x + followingZoneOffset.x + followingZoneSize.x / 2f;
			leftLimit = transform.position.x + followingZoneOffset.x - followingZoneSize.x / 2f;
			topLimit = transform.position.y + followingZoneOffset.y + followingZoneSize.y / 2f;
			bottomLimit = transform.position.y + followingZoneOffset.y - followingZoneSize.y / 2f;

			UpdateOnPlayerDistanceManager.AddListener(this);
		}

		private void OnDestroy() {
			UpdateOnPlayerDistanceManager.RemoveListener(this);
			// The player and its slots outlive this group, so the slots its fish hold are freed.
			for (int i = 0; i < followingFish.Length; i++) {
				if (followingFish[i].slotIndex >= 0 && DORVEVO.Manager.PlayerController.Movement != null && followingFish[i].slotIndex < DORVEVO.Manager.PlayerController.Movement.followingSlots.Length)
					DORVEVO.Manager.PlayerController.Movement.followingSlots[followingFish[i].slotIndex].free = true;
				followingFish[i].slotIndex = -1;
			}
		}

		private void SetFishLayers() {

			// For each fish, the back renderers, then the body, then the front renderers take
			// consecutive orders across the whole group; starting from 10, a fish with two back
			// renderers and one front renderer uses 10 to 13, and the next fish starts at 14.
			this.m_currentSortingOrder = this.sortingOrderStartValue;

			for (int i = 0; i < followingFish.Length; i++) {

				if (this.followingFish[i] == null) {
					continue;
				}

				if (this.followingFish[i].backRenderers != null) {
					for (int j = 0; j < this.followingFish[i].backRenderers.Length; j++) {
						this.followingFish[i].backRenderers[j].sortingLayerID = (int)this.sortingLayer;
						this.followingFish[i].backRenderers[j].sortingOrder = this.m_currentSortingOrder;

						this.m_currentSortingOrder++;
					}
				}

				if (this.followingFish[i].bodyRenderer) {
					this.followingFish[i].bodyRenderer.sortingLayerID = (int)this.sortingLayer;
					this.followingFish[i].bodyRenderer.sortingOrder = this.m_currentSortingOrder;

					this.m_currentSortingOrder++;
				}

				if (this.followingFish[i].frontRenderers != null) {
					for (int j = 0; j < this.followingFish[i].frontRenderers.Length; j++) {
						this.followingFish[i].frontRenderers[j].sortingLayerID = (int)this.sortingLayer;
						this.followingFish[i].frontRenderers[j].sortingOrder = this.m_currentSortingOrder;

						this.m_currentSortingOrder++;
					}
				}
			}
		}
		#endregion

		#region Interface methods
		public void OnUpdate() {

			if (DORVEVO.Manager.PlayerController.Transform == null || !DORVEVO.Manager.PlayerController.GameObject.activeInHierarchy)
				return;

			var playerPos = DORVEVO.Manager.PlayerController.Transform.position;

			// Uses strict comparisons, so a player exactly on an edge counts as outside.
			followTarget =	playerPos.x > leftLimit && 
							playerPos.x < rightLimit &&
							playerPos.y > bottomLimit &&
							playerPos.y < topLimit;

			// Slots are assigned or freed only when the inside/outside state changes, not on every
			// update.
			if (m_lastFollowTarget != followTarget) {
				if (followTarget) {

					// Each fish takes the first free slot; once all slots are taken, the remaining
					// fish get no slot and no target.
					for (int i = 0; i < followingFish.Length; i++) {
						for (int j = 0; j < DORVEVO.Manager.PlayerController.Movement.followingSlots.Length; j++) {
							if (DORVEVO.Manager.PlayerController.Movement.followingSlots[j].free) {
								DORVEVO.Manager.PlayerController.Movement.followingSlots[j].free = false;
								followingFish[i].currentTarget = DORVEVO.Manager.PlayerController.Movement.followingSlots[j].transform;
								followingFish[i].slotIndex = j;
								break;
							}
						}
					}
				}
				else {

					for (int i = 0; i < followingFish.Length; i++) {
						for (int j = 0; j < DORVEVO.Manager.PlayerController.Movement.followingSlots.Length; j++) {
							if (followingFish[i].slotIndex.Equals(j)) {
								DORVEVO.Manager.PlayerController.Movement.followingSlots[j].free = true;
								followingFish[i].slotIndex = -1;

								followingFish[i].currentTarget = null;
								// The fish keeps heading to where its slot was when the player
								// left and settles at that point.
								followingFish[i].targetPosition = DORVEVO.Manager.PlayerController.Movement.followingSlots[j].transform.position;
							}
						}
					}
				}

				m_lastFollowTarget = followTarget;
			}

			// Runs after any slot change, so the fish pick up their new targets in the same
			// update.
			for (int i = 0; i < followingFish.Length; i++) {
				followingFish[i].FollowTarget(this);
				if (lookAtTarget)
					followingFish[i].LookAtTarget(this);
			}
		}

		public void OnStartUpdating() {

		}

		public void OnEndedUpdating() {

			for(int i = 0; i < followingFish.Length; i ++) {
				// FollowTarget returns early on a zero target, so fish without a current target
				// stop moving.
				followingFish[i].targetPosition = ELLEDEX.Constants.Vectors.Zero;
			}
		}

		public Transform Transform() {
			return this.transform;
		}

		public bool IsUpdating() {
			return this.m_updating;
		}

		public void SetUpdating(bool update) {
			this.m_updating = update;
		}

		public float CurrentDistanceFromPlayer() {
			return this.m_distanceFromPlayer;
		}

		public void SetCurrentDistance(float distance) {
			// The distance is stored divided by 1.25, so a distance of 10 is kept as 8.
			this.m_distanceFromPlayer = distance / 1.25f;
		}
		#endregion
	}
}
