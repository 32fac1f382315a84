/*
 * Once an object carrying `WheelJointCarMovement` enters the trigger, it launches one balloon
 * every `timeToMove` seconds, in array order, and stops after the last. Each balloon is tweened
 * over `tweenSpeed` to a random point.
 */
using UnityEngine;
using ELLEDEX;
using ELLEDEX.Functions;

namespace CR
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class BalloonsTrigger : MonoBehaviour
	{
		public float timeToMove;
		public float tweenSpeed;
		public Vector2 targetXSumMinMaxPos;
		public Vector2 targetYMinMaxPos;
		public GameObject[] balloons;

		bool triggerEntered;
		float timer;
		int index;

		void Start()
		{
			// With no balloons assigned, all direct children are used instead.
			if (balloons == null || balloons.Length <= 0)
			{
				balloons = new GameObject[transform.childCount];
				for (int i = 0; i < transform.childCount; i++)
				{
					balloons[i] = transform.GetChild(i).gameObject;
				}
			}
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (ComponentUtility.GetComponentInAll<WheelJointCarMovement>(other.gameObject) != null)
			{
				triggerEntered = true;
			}
		}

		void Update()
		{
			// Stays idle until triggered, and again once the index has passed the last balloon.
			if (triggerEntered == false || index > balloons.Length - 1)
			{
				return;
			}

			timer += Time.deltaTime;

			if (timer > timeToMove)
			{
				timer = 0;

				float randomXSum = Random.Range(targetXSumMinMaxPos.x, targetXSumMinMaxPos.y);
				float randomY = Random.Range(targetYMinMaxPos.x, targetYMinMaxPos.y);

				// A destroyed balloon is skipped, but the index still advances, so its time slot
				// is used up.
				if (balloons[index] != null)
				{
					// The X offset is added to the current position, while Y is an absolute random
					// height and Z is kept. For example, X=2 with offset 3 targets X=5.
					Vector3 pos = new Vector3(balloons[index].transform.position.x + randomXSum, randomY, balloons[index].transform.position.z);
					Tween.Launch(LeanTween.move(balloons[index], pos, tweenSpeed).setEaseInSine(), null);
				}

				index++;
			}
		}
	}
}
