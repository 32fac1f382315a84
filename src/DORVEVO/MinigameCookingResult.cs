/*
 * Shows the finished dish of a cooking minigame. Init resets the placement, tints two groups of
 * sprite and SVG renderers with the two chosen colours, and fills the pattern children with the
 * ingredients' dish pattern sprites. After ResetToFirstPosition the dish and pattern stay hidden
 * until the coroutine from ShowFinalDishAfterTime reactivates them after the given delay.
 */
using ELLEDEX;
using MM.Constants;
using SVGImporter;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORVEVO
{
    public class MinigameCookingResult : MonoBehaviour
    {
        [Header("Refrences")]
        public Transform tweenParent;
        public SVGRenderer baseSprite;
        public Transform patternParent;
        public SpriteRenderer background;
        public SVGRenderer[] color1SVGRenderers;
        public SpriteRenderer[] color1SpriteRenderers;
        public SVGRenderer[] color2SVGRenderers;
        public SpriteRenderer[] color2SpriteRenderers;

        [SerializeField] private List<MinigameCookingController.Ingredient> patternIngredients;

        [Header("Values")]
        public Color color1 = Color.white;
        public Color color2 = Color.white;

        private int layerOrderPatternSprites = 5;

        public void Init(Color color1, Color color2, List<MinigameCookingController.Ingredient> patternIngredients)
        {
            transform.position = Vectors.Zero;
            tweenParent.localPosition = Vectors.Zero;
            tweenParent.rotation = Quaternions.Identity;

            this.color1 = color1;
            this.color2 = color2;
            this.patternIngredients = patternIngredients;

            SetColors();
            SetPatternSprites();
        }

        public void Init(Sprite specialSprite, float scale)
        {

        }

        public void SetColors()
        {
            // The loop runs to the longest of the four arrays and checks each length, so arrays of
            // different sizes are tinted in one pass; lengths 3, 1, 0 and 2 give three passes.
            int count = Mathf.Max(new int[4] { color1SpriteRenderers.Length, color1SVGRenderers.Length, color2SVGRenderers.Length, color2SpriteRenderers.Length });

            for (int i = 0; i < count; i++)
            {
                if (color1SpriteRenderers.Length > i)
                {
                    color1SpriteRenderers[i].color = color1;
                }

                if (color2SpriteRenderers.Length > i)
                {
                    color2SpriteRenderers[i].color = color2;
                }

                if (color1SVGRenderers.Length > i)
                {
                    color1SVGRenderers[i].color = color1;
                }

                if (color2SVGRenderers.Length > i)
                {
                    color2SVGRenderers[i].color = color2;
                }
            }
        }

        public void SetPatternSprites()
        {
            if (patternParent == null)
            {
                Debug.LogError("Could not find pattern from resources for final dish");
                return;
            }

            // Pattern sprites start five orders above the base dish, on its sorting layer, and
            // stack one order higher per child.
            layerOrderPatternSprites = baseSprite.sortingOrder + 5;
            int currentIngredient = 0;

            for (int i = 0, len = patternParent.childCount; i < len; i++)
            {
                Transform t = patternParent.GetChild(i);
                SpriteRenderer sr = t.GetComponent<SpriteRenderer>();

                if (sr == null)
                {
                    sr = t.gameObject.AddComponent<SpriteRenderer>();
                }

                sr.sortingLayerID = baseSprite.sortingLayerID;
                sr.sortingOrder = layerOrderPatternSprites + i;
                sr.color = Color.white;
                // Ingredients are assigned round robin: five children and two ingredients get 0,
                // 1, 0, 1, 0. The list needs at least one entry whenever the parent has children.
                sr.sprite = patternIngredients[currentIngredient].dishPatternSprite;
                currentIngredient++;

                if (currentIngredient >= patternIngredients.Count)
                {
                    currentIngredient = 0;
                }
            }

            // The pattern is hidden here and shown again only by ShowDishAfterTimeCR.
            patternParent.gameObject.SetActive(false);
        }

        public void ResetToFirstPosition()
        {
            tweenParent.gameObject.SetActive(false);

            if (patternParent)
            {
                patternParent.gameObject.SetActive(false);
            }

            // The background keeps its colour but becomes fully transparent, with alpha 0, while
            // staying active.
            Color color = background.color;
            color.a = 0;
            background.color = color;


            gameObject.SetActive(true);
            background.gameObject.SetActive(true);

            transform.position = Vectors.Zero;
        }

        public void ShowFinalDishAfterTime(float timeToWait)
        {
            StartCoroutine(ShowDishAfterTimeCR(timeToWait));
        }

        IEnumerator ShowDishAfterTimeCR(float time)
        {
            // The wait uses scaled time, and deactivating or destroying this object stops the
            // coroutine before it shows anything.
            yield return new WaitForSeconds(time);

            tweenParent.gameObject.SetActive(true);

            if (patternParent)
            {
                patternParent.gameObject.SetActive(true);
            }
        }
    }
}
