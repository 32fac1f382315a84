/*
 * Spawns bubbles from a pool at random intervals inside a rectangle around this object. Start
 * fills the pool and draws the first interval. Update counts toward each batch and calls
 * InstantiateBubble, which resets each pooled bubble at a random point and records it. Awake
 * stores the world y before Start may parent the spawner to the main camera, so blockYPos can hold
 * the spawner at that height while the camera moves.
 */
using System.Collections.Generic;
using UnityEngine;
using DORVEVO.Constants;

using manager = DORVEVO.Manager.GizmosMapManager;

namespace DORVEVO {
	public class BubblesSpawner : MonoBehaviour {
		#region Inspector variables
		public int numberToPopulate;
		public int numberToCreateOnPress;
		public int numberToReleaseOnPress;
		public float yExplodePosition;
		public BubbleSpawned bubblePrefab;

		public Vector2 offset;
		public Vector2 size;

		public bool setCameraChild = true;

		public bool blockYPos = true;

		public Vector2 randomTimeToSpawn = new Vector2(0.5f, 3f);
		#endregion

		#region Private variables
		private float timer;

		List<GameObject> _createdObjs = new List<GameObject>();
		private float startY;

		private float maxTime = 10f;
		#endregion

		#region MonoBehaviour
		private void Awake() {
			startY = transform.position.y;
		}

		private void Start() {
			UnityPooler.GameObjectPool.PopulatePool(bubblePrefab.gameObject, numberToPopulate);
			maxTime = UnityEngine.Random.Range(randomTimeToSpawn.x, randomTimeToSpawn.y);

			if (setCameraChild) {
				transform.SetParent(Camera.main.transform);
				transform.localPosition = Vector3.zero;
			}
		}

		private void Update() {
			timer += Time.deltaTime;

			if (timer > maxTime) {
				timer = 0f;
				maxTime = UnityEngine.Random.Range(randomTimeToSpawn.x, randomTimeToSpawn.y);
				InstantiateBubble();
			}

			if (blockYPos)
				transform.position = new Vector3(transform.position.x, startY, transform.position.z);
		}

		void OnDrawGizmos() {
			
			if (manager.ShowGizmos() && Singleton<manager>.Instance.showBubbleZones) {
				Gizmos.color = Color.cyan;
				Gizmos.DrawWireCube(new Vector3(this.transform.position.x + this.offset.x, this.transform.position.y + this.offset.y, 0.0f), this.size);
			}
		}
		#endregion

		#region Public methods
		public void InstantiateBubble() {
			for (int i = 0; i < numberToCreateOnPress; i++) {
				var target = UnityPooler.GameObjectPool.Get(bubblePrefab.gameObject);

				// Picks a uniform point in the size rectangle centred on position plus offset;
				// offset (0, 2) and size (4, 2) give x within ±2 and y from 1 to 3 above the
				// spawner, the same box that OnDrawGizmos outlines.
				var randomSpawnPos = new Vector2(transform.position.x + offset.x + UnityEngine.Random.Range(-size.x / 2, size.x / 2),
															transform.position.y + offset.y + UnityEngine.Random.Range(-size.y / 2, size.y / 2));

				target.GetComponent<BubbleSpawned>().ResetBubble(randomSpawnPos, yExplodePosition);

				// The pool can hand back an object that is already listed, so it is added only
				// once.
				if (!_createdObjs.Contains(target))
					_createdObjs.Add(target);
			}
		}

		public void HideBubble(GameObject obj) {

			// Bubbles that pop by themselves release through their own pool component and stay in
			// this list; only objects passed to this method are removed from it.
			for (int i = 0; i < _createdObjs.Count; i++) {

				if (_createdObjs[i].Equals(obj)) {
					UnityPooler.GameObjectPool.Release(_createdObjs[i]);

					_createdObjs.RemoveAt(i);
					return;
				}
			}

			Debug.LogError("Not foung bubble");
		}
		#endregion
	}
}
