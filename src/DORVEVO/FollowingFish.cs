/*
 * Moves and turns one fish of a FollowingFishGroup, which calls FollowTarget and LookAtTarget with
 * its own settings on each update. FollowTarget steers the fish toward a player slot transform, or
 * toward a stored position once the group has cleared the slot, with speed scaled by distance.
 * LookAtTarget turns the fish to face the player.
 */
using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.Events;

namespace DORVEVO {
	public class FollowingFish : MonoBehaviour {

		#region Inspector variables
		public Transform currentTarget;
		public Transform rotationZPivot;
		public Transform rotationXPivot;
		public SpriteRenderer bodyRenderer;
		public SpriteRenderer[ ] frontRenderers;
		public SpriteRenderer[ ] backRenderers;
		#endregion

		#region Private variables
		private FishAnimator m_fishAnimator;

		private float distance;
		private float deltaSpeed;
		#endregion

		#region Public variables
		/// <summary>
		/// Index of the player's following slot this fish holds, or -1 when it holds none; the
		/// group sets and clears it.
		/// </summary>
		public int slotIndex = -1;

		public Vector3 targetPosition = Vector3.zero;
		#endregion

		#region MonoBehaviour
		private void Start() {
			this.m_fishAnimator = GetComponent<FishAnimator>();
		}


		#endregion

		#region Public methods
		public void FollowTarget(FollowingFishGroup group) {
			if (currentTarget)
				targetPosition = currentTarget.position;

			// A zero target means stop; the group writes this value in OnEndedUpdating.
			if (targetPosition == Vectors.Zero) {
				return;
			}

			switch (group.movementType) {
				case FollowingFishGroup.MovementType.Horizontal: {
						this.targetPosition.y = this.transform.position.y;
						this.distance = Mathf.Abs(this.targetPosition.x - this.transform.position.x);
						break;
					}
				case FollowingFishGroup.MovementType.Vertical: {
						this.targetPosition.x = this.transform.position.x;
						this.distance = Mathf.Abs(this.targetPosition.y - this.transform.position.y);
						break;
					}
				case FollowingFishGroup.MovementType.All: {
						this.distance = Vector3.Distance(targetPosition, this.transform.position);
						break;
					}
			}

			// The factor is clamped to 0..1, and a factor of 0.001 or less skips the move; the
			// step is speed × deltaTime × factor, for example 5 × 0.02 × 0.5 = 0.05 units.
			this.deltaSpeed = Math.TransformValueInNewRange(this.distance, group.startAndEndDistancesToAccelerate.x, group.startAndEndDistancesToAccelerate.y, 0f, 1f);
			this.deltaSpeed = Mathf.Clamp(this.deltaSpeed, 0f, 1f);

			var deltaSpeed = group.speed * Time.deltaTime * this.deltaSpeed;

			if (this.deltaSpeed > 0.001f) {
				Vector3 newpos =
					Vector3.MoveTowards(this.transform.position, this.targetPosition, deltaSpeed);
				this.transform.position = newpos;
			}

			//Sine movement
			if (!this.m_fishAnimator && group.useSinWave) {

				Vector3 temp = Vector3.zero;
				// Adds only this frame's change in the sine, so the offset stays within
				// ±sinAmplitude instead of accumulating; this is skipped when a FishAnimator
				// animates the fish.
				var sinPos = (Mathf.Sin(Time.time * group.sinFrequency) - Mathf.Sin((Time.time - Time.deltaTime) * group.sinFrequency)) * group.sinAmplitude;
				temp.y = sinPos;
				this.transform.position += temp;
			}

		}

		public void LookAtTarget(FollowingFishGroup group) {
			var relativePos = DORVEVO.Manager.PlayerController.Transform.position - this.rotationZPivot.position;
			// Angle to the player in degrees, since 57.29578 is 180/π.
			var f = (Mathf.Atan2(relativePos.y, relativePos.x) * 57.29578f);
			var finalRotation = Quaternion.AngleAxis(f, Vector3.forward);
			var newRot = Quaternion.Slerp(this.rotationZPivot.rotation, finalRotation, Time.deltaTime * group.rotationSpeed);
			this.rotationZPivot.rotation = newRot;

			// Turns the X pivot 180° while the player lies to the left (|angle| > 90), mirroring
			// the fish, and turns it 2.5 times faster than the Z pivot.
			finalRotation = Quaternion.AngleAxis(Mathf.Abs(f) <= 90 ? 0f : 180f, Vector3.right);
			newRot = Quaternion.Slerp(this.rotationXPivot.localRotation, finalRotation, Time.deltaTime * group.rotationSpeed * 2.5f);
			this.rotationXPivot.localRotation = newRot;
		}
		#endregion
	}
}
