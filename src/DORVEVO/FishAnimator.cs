/*
 * Animates a fish procedurally. Start caches the rest pose of the body, fins and tail and draws a
 * per-fish amplitude, frequency, rise modifier and body-rotation multiplier. OnUpdate then moves
 * every part from sines of Time.time at that frequency, so fish drift out of step with each other.
 * Update calls OnUpdate only when updateOnlyOnPlayerDistance is false; otherwise it is left to
 * UpdateOnPlayerDistanceManager, which Start registers with and OnDestroy leaves. The other
 * interface members only store or return the updating flag and the given distance.
 */
using UnityEngine;
using DORVEVO.Manager;

namespace DORVEVO {
	public class FishAnimator : MonoBehaviour, IUpdateDependsOnPlayerDistance {
		/// <summary>
		/// Sets how a fin or tail moves: stretched by scale, or swung about the world up axis
		/// (rotationY) or forward axis (rotationZ) converted into this object's local space.
		/// </summary>
		public enum AnimationFishType {
			scale,
			rotationY,
			rotationZ
		}

		#region Inspector variables
		[Header("References")]
		public Transform body;
		public Transform fin;
		public Transform fin2;
		public Transform tail;

		public bool allowMovement = true;

		[Header("Wave Movement")]
		[SerializeField] private Vector2 amplitude = new Vector2(0.4f, 0.6f);
		[SerializeField] private Vector2 frequency = new Vector2(5.5f, 6.5f);
		[SerializeField] private bool upMovementIsDiagonal = true;
		[SerializeField] private Vector2 upModifier = new Vector2(0.2f, 0.35f);
		[SerializeField] private Vector2 bodyRotationMultiplier = new Vector2(0.5f, 1.5f);
		[SerializeField] private float detailsFrequencyMultiplier = 1f;
		[SerializeField] private float tailMaxRotation = 60f;
		[SerializeField] private float finMaxRotation = 35f;

		/// <summary>
		/// Both default to scale, the first enum value.
		/// </summary>
		[SerializeField] private AnimationFishType finAnimation;
		[SerializeField] private AnimationFishType tailAnimation;

		public bool updateOnlyOnPlayerDistance = true;
		#endregion

		#region Private variables
		private float sinMovement;
		private float sinRotation;
		private float detailsSinus;
		private Vector3 finStartEuler;
		private Vector3 fin2StartEuler;
		private Vector3 tailStartEuler;
		private Vector3 startBodyLocalPos;
		private float random_amplitude;
		private float random_frequency;
		private float random_upModifier;
		private float random_bodyRotationMultiplier;
		private Quaternion rotZ;
		private Vector3 localVector;
		private Quaternion targetRotation;

		bool m_updating = true;
		private float m_currentDistanceFromPlayer;
		#endregion

		#region MonoBehaviour
		// Use this for initialization
		void Start() {
			if (fin)
				finStartEuler = fin.localEulerAngles;
			if (fin2)
				fin2StartEuler = fin2.localEulerAngles;
			if (tail)
				tailStartEuler = tail.localEulerAngles;
			if (body)
				startBodyLocalPos = body.transform.localPosition;

			this.random_amplitude = Random.Range(this.amplitude.x, this.amplitude.y);
			this.random_frequency = Random.Range(this.frequency.x, this.frequency.y);
			this.random_upModifier = Random.Range(this.upModifier.x, this.upModifier.y);
			this.random_bodyRotationMultiplier = Random.Range(this.bodyRotationMultiplier.x, this.bodyRotationMultiplier.y);

			UpdateOnPlayerDistanceManager.AddListener(this);

		}

		private void Update() {
			if (!this.updateOnlyOnPlayerDistance) {
				this.OnUpdate();
			}
		}

		private void OnDestroy() {
			UpdateOnPlayerDistanceManager.RemoveListener(this);
		}
		#endregion

		#region Interface methods
		public void OnStartUpdating() {

		}

		public void OnUpdate() {
			if (!this.allowMovement)
				return;

			// Maps the sine into 0.5 ± amplitude/2; with amplitude 0.5 the value runs from 0.25 to
			// 0.75, so a scaled fin stretches between 1.25 and 1.75.
			this.sinMovement = 0.5f * (Mathf.Sin(Time.time * this.random_frequency) * this.random_amplitude) + 0.5f;
			if (this.body) {
				if (!Mathf.Approximately(this.random_upModifier, 0f)) {
					var offset = this.body.localPosition;
					// The negated modifier puts the bob in opposite phase to the fins; amplitude
					// 0.5 and modifier 0.3 give 0.425 to 0.575 above the rest height, and a
					// diagonal bob also shifts x back by half that amount.
					var offsetY = 0.5f * (Mathf.Sin(Time.time * this.random_frequency) * this.random_amplitude * -this.random_upModifier) + 0.5f;
					if (this.upMovementIsDiagonal) {
						offset.x = this.startBodyLocalPos.x + -offsetY / 2f;
					}
					offset.y = this.startBodyLocalPos.y + offsetY;
					this.body.localPosition = offset;
				}
				if (!Mathf.Approximately(this.random_bodyRotationMultiplier, 0f)) {
					// The result is written straight into the z Euler angle, so multiplier 1 and
					// amplitude 0.5 tilt the body between 0.25 and 0.75 degrees.
					this.sinRotation = 0.5f * (Mathf.Sin(Time.time * this.random_frequency) * this.random_amplitude * random_bodyRotationMultiplier) + 0.5f;
					this.body.localEulerAngles = new Vector3(this.body.localEulerAngles.x, this.body.localEulerAngles.y, this.sinRotation);
				}
			}

			if (this.fin) {
				if (this.finAnimation.Equals(AnimationFishType.scale)) {
					this.fin.localScale = new Vector3(this.fin.localScale.x, 1f + this.sinMovement, 1f);
				}
				else if (finAnimation.Equals(AnimationFishType.rotationY) || finAnimation.Equals(AnimationFishType.rotationZ)) {
					// 0.5·sin + 0.5 stays within 0..1, so the fin swings to one side only, from
					// its rest pose up to finMaxRotation degrees.
					detailsSinus = 0.5f * Mathf.Sin(Time.time * this.random_frequency * this.detailsFrequencyMultiplier) + 0.5f;
					rotZ = Quaternion.Euler(this.finStartEuler);
					localVector = this.transform.InverseTransformDirection(finAnimation.Equals(AnimationFishType.rotationY) ? Vector3.up : Vector3.forward);
					targetRotation = Quaternion.AngleAxis(detailsSinus * this.finMaxRotation, localVector);
					// The swing is applied after the cached rest rotation, so the fin rocks about
					// its original pose instead of about zero.
					this.fin.transform.localRotation = rotZ * targetRotation;
				}
			}

			if (this.fin2) {
				//Mismo movimiento que la aleta 1 aplicación sobre el objeto fin2
				if (this.finAnimation.Equals(AnimationFishType.scale)) {
					this.fin2.localScale = new Vector3(this.fin2.localScale.x, 1f + this.sinMovement, 1f);
				}
				else if (finAnimation.Equals(AnimationFishType.rotationY) || finAnimation.Equals(AnimationFishType.rotationZ)) {
					detailsSinus = 0.5f * Mathf.Sin(Time.time * this.random_frequency * this.detailsFrequencyMultiplier) + 0.5f;
					rotZ = Quaternion.Euler(this.fin2StartEuler);
					localVector = this.transform.InverseTransformDirection(finAnimation.Equals(AnimationFishType.rotationY) ? Vector3.up : Vector3.forward);
					targetRotation = Quaternion.AngleAxis(detailsSinus * this.finMaxRotation, localVector);
					this.fin2.transform.localRotation = rotZ * targetRotation;
				}

			}

			if (this.tail) {
				if (this.tailAnimation.Equals(AnimationFishType.scale)) {
					this.tail.localScale = new Vector3(1f + this.sinMovement, this.tail.localScale.y, 1f);
				}
				else if (tailAnimation.Equals(AnimationFishType.rotationY) || tailAnimation.Equals(AnimationFishType.rotationZ)) {
					// Unlike the fins, the raw sine in -1..1 swings the tail to both sides, by up
					// to ±tailMaxRotation.
					detailsSinus = Mathf.Sin(Time.time * this.random_frequency * this.detailsFrequencyMultiplier);
					rotZ = Quaternion.Euler(this.tailStartEuler);
					localVector = this.transform.InverseTransformDirection(tailAnimation.Equals(AnimationFishType.rotationY) ? Vector3.up : Vector3.forward);
					targetRotation = Quaternion.AngleAxis(detailsSinus * this.tailMaxRotation, localVector);
					this.tail.transform.localRotation = rotZ * targetRotation;
				}
			}
		}

		public void OnEndedUpdating() {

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
			return this.m_currentDistanceFromPlayer;
		}


		public void SetCurrentDistance(float distance) {
			this.m_currentDistanceFromPlayer = distance;
		}

		#endregion
	}
}
