/*
 * Drives one pooled bubble. ResetBubble draws its lifetime, rise speed, sway, final size and
 * alpha. Update then raises it, sways it along a sine of real time, and grows it from zero until
 * it passes its explode height or outlives its lifetime; either ending calls Explode(false), which
 * fades the bubble out and then releases it to its pool. A tap calls Explode(true) instead, which
 * plays pooled particles and releases the bubble at once. The shared exploding flag stops growth
 * and a second explosion while a fade is pending, and each reset clears it.
 */
using UnityEngine;
using DG.Tweening;
using MM.Interfaces;
using UnityPooler;
using ELLEDEX;
using ELLEDEX.Functions;

namespace DORVEVO 
{
	public class BubbleSpawned : MonoBehaviour, ITouchTapOnObject 
	{
		#region Inspector variables
		/// <summary>
		/// Each Vector2 here is a (min, max) pair passed to UnityEngine.Random.Range and drawn
		/// again on each reset.
		/// </summary>
		public Vector2 randomTimeToExplode = new Vector2(2f, 5f);
		public Vector2 randomYSpeed = new Vector2(1f, 5f);
		public Vector2 randomXFrequency = new Vector2(1f, 5f);
		public Vector2 randomScale = new Vector3(0.5f, 1f);
		public Vector2 randomScaleFactor = new Vector2(0.2f, 0.6f);

		public bool alphaDependsOnScale = true;
		public Vector2 randomAlpha = new Vector3(0.5f, 1f);

		[SerializeField] private bool explodeOnTouch = true;
		[SerializeField] private string[] explosionSounds = new string[] { "SFX/sfx_ingame_bubble_pop_2", "SFX/sfx_ingame_bubble_pop_2" };

		[Header("Current values")]
		[SerializeField] private float timeToExplode = 1f;
		[SerializeField] private float speed = 1f;
		[SerializeField] private float frequency = 1f;
		#endregion

		#region Private variables
		[SerializeField] private string poolableParticlesCode;

		[SerializeField] private float targetScale;
		[SerializeField] private float scaleFactor;
		[SerializeField] private float timer;
		/// <summary>
		/// World-space height above which Update explodes the bubble; the parameterless ResetBubble
		/// sets it to 100.
		/// </summary>
		private float maxY;
		[SerializeField] private Vector3 localPos;
		[SerializeField] private float currentScale;
		[SerializeField] private bool exploding = false;
		#endregion

		#region MonoBehaviour
		private void Update() {

			timer += Time.deltaTime;

			// localPos is kept in a field and written back each frame, so rise and sway
			// accumulate; the x step adds sin of real time times frequency every frame, drifting
			// the bubble left and right around its spawn x.
			this.localPos.y += Time.deltaTime * this.speed;
			this.localPos.x += Mathf.Sin(Time.realtimeSinceStartup) * this.frequency;
			this.transform.localPosition = this.localPos;

			if (!this.exploding) {
				// Grows by scaleFactor per second until the x scale reaches targetScale; for
				// example, scaleFactor 0.4 and targetScale 0.8 take about 2 s, and the last step
				// can overshoot slightly.
				if (this.transform.localScale.x < this.targetScale) {
					this.currentScale += Time.deltaTime * this.scaleFactor;
					this.transform.localScale = ELLEDEX.Constants.Vectors.One * this.currentScale;
				}
			}

			if (!this.exploding) {
				// World y is compared with maxY although movement is done in local space; setting
				// the flag before Explode makes this branch run once per life.
				if (this.transform.position.y > this.maxY || timer > timeToExplode) {
					this.exploding = true;
					this.Explode(false);
					this.timer = 0f;
				}
			}            
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Places the bubble at a world position with zero scale and redraws every per-life value;
		/// the spawner calls it each time it takes the object from the pool.
		/// </summary>
		public void ResetBubble(Vector2 position, float yExplodePosition) {
			this.timer = 0f;
			this.exploding = false;

			this.transform.position = new Vector3(position.x, position.y, 0f);
			this.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

			this.localPos = this.transform.localPosition;
			this.currentScale = 0f;
			this.maxY = yExplodePosition;
			this.timeToExplode = UnityEngine.Random.Range(this.randomTimeToExplode.x, this.randomTimeToExplode.y);
			this.speed = UnityEngine.Random.Range(this.randomYSpeed.x, this.randomYSpeed.y);
			this.frequency = UnityEngine.Random.Range(this.randomXFrequency.x, this.randomXFrequency.y);
			this.targetScale = UnityEngine.Random.Range(this.randomScale.x, this.randomScale.y);
			this.scaleFactor = UnityEngine.Random.Range(this.randomScaleFactor.x, this.randomScaleFactor.y);

			var color = this.GetComponent<SpriteRenderer>().color;
			// With alphaDependsOnScale, targetScale goes to TransformValueInNewRange together with
			// the scale range and the alpha range, so transparency follows the bubble's final size
			// instead of a separate draw.
			color.a = this.alphaDependsOnScale ?
				Math.TransformValueInNewRange(this.targetScale, this.randomScale.x, this.randomScale.y, this.randomAlpha.x, this.randomAlpha.y) :
				UnityEngine.Random.Range(this.randomAlpha.x, this.randomAlpha.y);
			this.GetComponent<SpriteRenderer>().color = color;
		}

		/// <summary>
		/// Moves the bubble by up to 10 units on each axis from its current spot and sets a fixed
		/// explode height of 100; timer, targetScale and scaleFactor keep their previous values,
		/// and the scale drawn here only feeds alpha.
		/// </summary>
		public void ResetBubble() {

			this.exploding = false;

			var randomOffsetX = this.transform.position.x + UnityEngine.Random.Range(-10f, 10f);
			var randomOffsetY = this.transform.position.y + UnityEngine.Random.Range(-10f, 10f);

			this.transform.position = new Vector3(randomOffsetX, randomOffsetY, 0f);

			this.currentScale = 0f;
			this.maxY = 100f;
			this.timeToExplode = UnityEngine.Random.Range(this.randomTimeToExplode.x, this.randomTimeToExplode.y);
			this.speed = UnityEngine.Random.Range(this.randomYSpeed.x, this.randomYSpeed.y);
			this.frequency = UnityEngine.Random.Range(this.randomXFrequency.x, this.randomXFrequency.y);

			this.localPos = this.transform.localPosition;

			var randomScale = UnityEngine.Random.Range(this.randomScale.x, this.randomScale.y);
			var randomAlpha = this.alphaDependsOnScale ?
				Math.TransformValueInNewRange(randomScale, this.randomScale.x, this.randomScale.y, this.randomAlpha.x, this.randomAlpha.y) :
				UnityEngine.Random.Range(this.randomAlpha.x, this.randomAlpha.y);

			this.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

			var color = this.GetComponent<SpriteRenderer>().color;
			color.a = randomAlpha;
			this.GetComponent<SpriteRenderer>().color = color;
		}
		#endregion

		#region Private methods

		private void Explode(bool useParticles) {

			// Set here as well because the tap path reaches Explode without going through Update.
			this.exploding = true;

			if (useParticles) {
				// A fade still running would hide and release this bubble again once it is reused.
				LeanTween.cancel(gameObject);

				var _particles = Singleton<MapPoolableObjects>.Instance.Get(this.poolableParticlesCode);

				_particles.transform.position = this.transform.position;
				_particles.GetComponent<SparkParticles>().Play(false);

				Singleton<MapPoolableObjects>.Instance.ReleaseAfterTime(ref _particles, 1f);

				this.exploding = false;
				this.transform.gameObject.SetActive(false);
				this.GetComponent<PoolableGameObject>().Release();
			}
			else {
				// Fades alpha to zero over 0.33 to 0.66 s; the bubble keeps rising during the fade
				// and is deactivated and returned to its pool only when the fade completes.
				LeanTween.alpha(gameObject, 0f, UnityEngine.Random.Range(0.33f, 0.66f)).setEaseInOutSine().
							setOnComplete(() => {
								this.exploding = false;
								this.transform.gameObject.SetActive(false);
								this.GetComponent<PoolableGameObject>().Release();
							});
			}
		}
		#endregion

		#region Interface methods
		public bool OnTapOnObject(Vector3 worldPos) {

			if (this.explodeOnTouch) {
				SoundManager.PlayRandomSound(this.explosionSounds, false);

				this.Explode(true);
			}

			// Returns true even when explodeOnTouch is false, so the tap counts as handled either
			// way.
			return true;
		}
		#endregion
	}
}
