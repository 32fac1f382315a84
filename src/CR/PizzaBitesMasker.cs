/*
 * Shows a pizza being eaten by revealing hidden bite-mark objects one at a time. Start hides all
 * the marks. While eatPizza is set, Update calls EatPizza, which shows the next mark each time the
 * timer passes timeBetweenBites and plays a random bite sound from the parent PizzaController. It
 * sets pizzaEaten once all marks are shown.
 */
using System.Linq;
using UnityEngine;

namespace CR
{
    public class PizzaBitesMasker : MonoBehaviour
    {
        public Transform[] biteMarks;
        public float timeBetweenBites = 0.3f;
        float timer;

        int biteIndex;

        public bool eatPizza;
        public bool pizzaEaten;

        PizzaController pizza;
        void Start()
        {
            pizza = GetComponentInParent<PizzaController>();

            // Falls back to every child, leaving out this object's own transform, which
            // GetComponentsInChildren also returns.
            if (biteMarks == null || biteMarks.Length <= 0f)
                biteMarks = gameObject.GetComponentsInChildren<Transform>(true).Where(t => t != transform).ToArray();

            foreach (var biteMark in biteMarks)
            {
                biteMark.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (eatPizza)
                EatPizza();
        }

        public void EatPizza()
        {
            if (biteIndex > biteMarks.Length - 1)
            {
                pizzaEaten = true;
                return;
            }

            // The timer does not advance on a bite frame, so with 0.3 s and four marks the last
            // one appears a little over 1.2 s after eating starts.
            if (timer > timeBetweenBites)
            {
                ELLEDEX.SoundManager.PlayRandomSound(pizza.pizzaBiteSounds);

                biteMarks[biteIndex].gameObject.SetActive(true);
                biteIndex++;
                timer = 0;
            }
            else
            {
                timer += Time.deltaTime;
            }
        }
    }
}
