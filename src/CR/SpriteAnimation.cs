/*
 * Counts down swichTime seconds per frame and, when the countdown drops below zero, shows the next
 * sprite, wrapping to the first after the last.
 */
using UnityEngine;

namespace CR
{
    /// <summary>
    /// Animates sprite, by cycling through an array of sprites at a given framerate.
    /// </summary>
    public class SpriteAnimation : MonoBehaviour
    {
        public float
            swichTime;

        float currentTime;
        int spriteIndex = 0;
        public Sprite[] sprites;

        SpriteRenderer rend;

        void Start()
        {
            rend = GetComponent<SpriteRenderer>();
            // Start shows sprites[0] at once, so the array needs at least one element.
            rend.sprite = sprites[0];
            currentTime = swichTime;
        }

        void Update()
        {
            currentTime -= Time.deltaTime;

            if (currentTime < 0)
            {
                spriteIndex++;

                if (spriteIndex >= sprites.Length)
                    spriteIndex = 0;

                rend.sprite = sprites[spriteIndex];
                
                currentTime = swichTime;
            }
        }
    }
}
