/*
 * Moves a rain drop along its local down. The vertical part of the movement grows with the drop's
 * time alive, scaled by gravityForce. Once the drop is outside the screen, it resets its clock and
 * hands itself back to RainMaker.ResetDrop.
 */
using UnityEngine;
using ELLEDEX.Functions;

namespace CR
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpawnedDrop : MonoBehaviour
    {
        public RainMaker rainMaker;
        public int index;

        float time;
        public float speed = 1f;

        public float gravityForce = 9.8f;

        void Update()
        {
            time += Time.deltaTime;

            Vector3 movement = -transform.up * speed * Time.deltaTime;
            movement.y *= time * gravityForce;
            transform.Translate(movement);

            if (!ScreenInfo.IsInsideScreen(transform, GetComponent<SpriteRenderer>().bounds, false))
            {
                time = 0;
                rainMaker.ResetDrop(gameObject);
            }
        }
    }
}
