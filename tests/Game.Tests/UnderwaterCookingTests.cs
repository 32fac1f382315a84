/*
 * Tests of the Cooking minigame. The chef asks for a number of ingredients; taps drop ingredients
 * into the pot, and once the count is reached a dish is built from what went in. The tests also
 * cover the reset button, dragging an ingredient to the chef or throwing it away, and the idle
 * finger. Private controller fields are read by reflection, and Drop taps an ingredient and waits
 * 1.5 seconds for it to land.
 */
using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class UnderwaterCookingTests : UnderwaterMinigameTest
    {
        MinigameCookingController game;

        void OpenCooking()
        {
            OpenMinigame("Cooking", "Underwater_Minigame_Cooking", subscribe: true);
            game = Find<MinigameCookingController>();
        }

        /// <summary>
        /// Returns the first ingredient with that name; First throws if none matches.
        /// </summary>
        MinigameCookingController.Ingredient Ingredient(string name) => game.ingredients.First(i => i.name == name);

        // A short tap on an ingredient drops it into the pot.
        void Drop(string name)
        {
            TapAt(Ingredient(name).transform.position);
            Engine.Run(1.5f);
        }

        /// <summary>
        /// Count is the number of ingredients in the pot. Soup returns the pot's slot object at the
        /// given index.
        /// </summary>
        int Count => (int)Engine.Get(game, "currentNumberOfIngredients");

        Transform Soup(int slot) => ((Transform)Engine.Get(game, "soupMaterialsParent")).GetChild(slot);

        [Fact]
        public void DroppingTheAskedNumberCooksTheLeadingIngredientsDishWithABurstAndStars()
        {
            OpenCooking();
            // The chef starts by asking for 3. Only the first of the five side numbers is shown.
            Assert.Equal("3", game.chefNumberSprite.vectorGraphics.name);
            Transform sides = (Transform)Engine.Get(game, "soupLateralNumbersParent");
            Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, 5).Select(i => sides.GetChild(i).gameObject.activeSelf));

            Drop("Shell");
            Assert.Equal(1, Count);
            Assert.True(Soup(0).gameObject.activeSelf);
            // The soup slot uses the ingredient's own material instance, not a copy, so changes to
            // one show on the other.
            Assert.Same(Ingredient("Shell").material, Soup(0).GetComponent<Renderer>().material);
            Engine.Run(0.6f);
            // 0.6 seconds later the material's texture offset has reached -10 in y.
            Assert.Equal(-10f, Ingredient("Shell").material.GetTextureOffset("_MainTex").y);
            Drop("Shell");
            Drop("Shell");

            // Three shells build the shell's dish, a clone of the default pattern tinted with the
            // shell's first colour.
            MinigameCookingResult dish = Ingredient("Shell").cookingResult;
            Assert.NotNull(dish);
            Assert.Equal("Cooking_Default_Pattern(Clone)", dish.name);
            Assert.Equal(Ingredient("Shell").color1, dish.color1SVGRenderers[0].color);
            // The dish stays hidden until the final burst plays, within 3 seconds, and appears 0.2
            // seconds after it. Every pattern sprite is the shell's.
            Assert.False(dish.tweenParent.gameObject.activeSelf);
            Assert.False(game.particlesFinalCook.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(Engine.RunUntil(() => game.particlesFinalCook.GetComponentInChildren<ParticleSystem>().isPlaying, 3f));
            Engine.Run(0.2f);
            Assert.True(dish.tweenParent.gameObject.activeSelf);
            Assert.All(dish.patternParent.GetComponentsInChildren<SpriteRenderer>(), p => Assert.Same(Ingredient("Shell").sprite, p.sprite));
            // The reset button appears a second later, and the score rises after that.
            Assert.False(game.resetButton.gameObject.activeSelf);
            Engine.Run(1f);
            Assert.True(game.resetButton.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => ScoreManager.Score > 0, 4f));

            // Once the dish is made, further taps add nothing: the count stays at 3.
            TapAt(Ingredient("Fish").transform.position);
            Assert.Equal(3, Count);
            Assert.Empty(Engine.Errors);
        }
    

        [Fact]
        public void ResetButtonSendsTheDishAwayAndAsksForOneMore()
        {
            OpenCooking();
            Drop("Fish");
            Drop("Fish");
            Drop("Fish");
            Assert.True(Engine.RunUntil(() => game.resetButton.gameObject.activeSelf, 5f));
            MinigameCookingResult dish = Ingredient("Fish").cookingResult;
            // Three fish give a dish named FishDish rather than a default pattern clone.
            Assert.Equal("FishDish", dish.name);

            // Reset hides the button, empties slot 0, asks for 4 with the second side number
            // shown, and counts a second play.
            Assert.True(UIClick.Click(game.resetButton.gameObject));
            Assert.False(game.resetButton.gameObject.activeSelf);
            Assert.False(Soup(0).gameObject.activeSelf);
            Assert.Equal("4", game.chefNumberSprite.vectorGraphics.name);
            Assert.True(((Transform)Engine.Get(game, "soupLateralNumbersParent")).GetChild(1).gameObject.activeSelf);
            Assert.Equal(2, game.minigameCounter.totalTimesPlayed);
            // The dish slides left, to an x between -29 and -1 after one second, while its
            // background fades to 0. By 1.6 seconds it is inactive.
            Engine.Run(1f);
            Assert.InRange(dish.tweenParent.localPosition.x, -29f, -1f);
            Assert.Equal(0f, dish.background.color.a, 2);
            Engine.Run(0.6f);
            Assert.False(dish.gameObject.activeSelf);

            // The count starts again from 1.
            Drop("Shell");
            Assert.Equal(1, Count);
        }

        [Fact]
        public void OnATieTheLastListedIngredientPicksTheDishAndTheOthersGiveColoursAndPattern()
        {
            OpenCooking();
            Drop("Seaweed");
            Drop("Shell");
            Drop("Fish");
            Assert.True(Engine.RunUntil(() => game.resetButton.gameObject.activeSelf, 5f));

            // With one each, the seaweed's dish is shown and the fish's stays inactive. Colours 1
            // and 2 come from the shell, and the pattern alternates shell and fish sprites.
            MinigameCookingResult dish = Ingredient("Seaweed").cookingResult;
            Assert.Equal("Cooking_Default_Pattern(Clone)", dish.name);
            Assert.True(dish.tweenParent.gameObject.activeSelf);
            Assert.False(Ingredient("Fish").cookingResult.gameObject.activeSelf);
            Assert.Equal(Ingredient("Shell").color1, dish.color1SVGRenderers[0].color);
            Assert.Equal(Ingredient("Shell").color2, dish.color2SVGRenderers[0].color);
            Assert.Equal(new[] { "Shell", "Fish", "Shell", "Fish" }.Select(n => Ingredient(n).sprite),
                dish.patternParent.GetComponentsInChildren<SpriteRenderer>().Select(p => p.sprite));
        }

        [Fact]
        public void AnIngredientFedToTheChefIsEatenAndOneThrownAwayFallsAndGoesBackToItsPool()
        {
            OpenCooking();
            Vector3 fish = Ingredient("Fish").transform.position;
            Pointer.Down(ScreenOf(fish.x, fish.y));
            Engine.Step(3);
            // The fish is moved in 30 even steps to (12, 0). While it is held there, the chef
            // plays idle_ingredient_on_chef.
            for (int i = 1; i <= 30; i++) { Pointer.Move(ScreenOf(fish.x + (12f - fish.x) * i / 30f, fish.y * (1f - i / 30f))); Engine.Step(); }
            Assert.Equal("idle_ingredient_on_chef", game.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Pointer.Up();
            Engine.Step(2);
            Engine.Run(0.6f);
            // After release the chef plays the eating animation. The pot count stays 0 and
            // m_spawnedIngredientGO is cleared.
            Assert.Equal("action_ingredient_to_chef", game.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(1f);
            Assert.Equal(0, Count);
            Assert.Null(Engine.Get(game, "m_spawnedIngredientGO"));

            Vector3 shell = Ingredient("Shell").transform.position;
            Pointer.Down(ScreenOf(shell.x, shell.y));
            Engine.Step(3);
            // The shell is dragged 8 right and 8 down. Its held object is captured before release,
            // when the field still refers to it.
            for (int i = 1; i <= 20; i++) { Pointer.Move(ScreenOf(shell.x + 8f * i / 20f, shell.y - 8f * i / 20f)); Engine.Step(); }
            var thrown = (GameObject)Engine.Get(game, "m_spawnedIngredientGO");
            Pointer.Up();
            Engine.Step(2);
            var body = thrown.GetComponent<Rigidbody2D>();
            // On release it becomes Dynamic, moving right and down, and the falling sound plays.
            // It is inactive 3 seconds later and the pot count is still 0.
            Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
            Assert.True(body.velocity.x > 0f && body.velocity.y < 0f);
            Assert.NotNull(Sound("minigames/cooking/minigame_cooking_ingredient_falling"));
            Assert.True(thrown.activeSelf);
            Engine.Run(3f);
            Assert.False(thrown.activeSelf);
            Assert.Equal(0, Count);
        }

        [Fact]
        public void IdleCookingShowsTheFingerOnItsPathUntilAnIngredientIsPicked()
        {
            OpenCooking();
            GameObject finger = game.finger.gameObject;
            // When idle, the finger appears within 3.5 seconds and moves along its path. Pressing
            // an ingredient hides it within three frames.
            Assert.True(Engine.RunUntil(() => finger.activeSelf, 3.5f));
            Vector3 start = finger.transform.position;
            Engine.Run(0.5f);
            Assert.NotEqual(start, finger.transform.position);

            Vector3 fish = Ingredient("Fish").transform.position;
            Pointer.Down(ScreenOf(fish.x, fish.y));
            Engine.Step(3);
            Assert.False(finger.activeSelf);
            Pointer.Up();
        }
    }
}
