/*
 * Runs the carwash, pizza and destroyer minigames that the road's houses open. Each test reaches
 * its scene by opening the garage and fading to the scene's addressable. It then acts through the
 * pointer or the controller's public fields and checks sounds and spawned objects. OpenMinigame
 * waits until the scene has settled, then steps twice more before the test acts.
 */
using System.Linq;
using CR;
using ELLEDEX;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The minigame scenes the road's houses open: carwash, pizza and destroyer.
    /// </summary>
    public class RoadMinigameTests : RoadTest
    {
        void OpenMinigame(string scene)
        {
            OpenGarage();
            ScenesManager.Instance.FadeAndLoadSceneAddressable(scene);
            Assert.True(Engine.RunUntil(() => Settled(scene), 10f));
            Engine.Step(2);
        }

        [Fact]
        public void ShowerRainsWhereTheFingerLeadsItAndTheLastBubblesCleanThemselves()
        {
            OpenMinigame(CR.Constants.Scenes.Carwash);
            var shower = Find<ShowerController>();
            Vector3 headScale = shower.headSprite.transform.localScale;
            // Tween is called directly and given 0.3 to run before the finger goes down.
            shower.Tween();
            Engine.Run(0.3f);
            Vector3 finger = new Vector3(6f, -3f, 0f);

            Pointer.Down(Screen(finger));
            Engine.Step(2);
            Assert.True(shower.isUsingTool);
            Assert.True(shower.rainMaker.animate);
            // The private loop sound's target volume is 1 while the shower is spraying.
            Assert.Equal(1f, ((SMLoopSound)Engine.Get(shower, "showerClip")).GetTargetVolume());
            Engine.Run(3f);

            Assert.Equal(headScale, shower.headSprite.transform.localScale);
            // With the finger at x 6, the start point stops at x 3. The mover goes past it but
            // stays within maxDistance (plus a 0.1 tolerance) of it.
            Assert.Equal(3f, shower.startPoint.position.x, 1);
            Assert.True(Vector3.Distance(shower.showerMover.position, shower.startPoint.position) <= shower.maxDistance + 0.1f);
            Assert.True(shower.showerMover.position.x > 3f);
            Assert.NotEmpty(Object.FindObjectsOfType<SpawnedDrop>());
            // The rain maker's private free-drop collection holds entries after three units of
            // spraying.
            Assert.NotEmpty((System.Collections.ICollection)Engine.Get(shower.rainMaker, "freeDrops"));

            Pointer.Up();
            Engine.Step(2);
            Assert.False(shower.rainMaker.animate);
            // Releasing the finger marks every remaining bubble to clean itself, and within one
            // unit they are all gone.
            Assert.All(Object.FindObjectsOfType<ShowerBubbleSpawned>(), bubble => Assert.True(bubble.autoClean));
            Engine.Run(1f);
            Assert.Empty(Object.FindObjectsOfType<ShowerBubbleSpawned>());
        }

        [Fact]
        public void ShowerStaysOffOutsideItsZone()
        {
            OpenMinigame(CR.Constants.Scenes.Carwash);
            var shower = Find<ShowerController>();

            // The point (0, 4) lies outside the shower's zone, so the tool stays off and the start
            // point stays at x 0.
            Pointer.Down(Screen(new Vector3(0f, 4f, 0f)));
            Engine.Run(0.5f);

            Assert.False(shower.isUsingTool);
            Assert.False(shower.rainMaker.animate);
            Assert.Equal(0f, shower.startPoint.position.x);
            Pointer.Up();
        }

        [Fact]
        public void PizzaShowsOneBitePerIntervalWithItsSound()
        {
            OpenMinigame(CR.Constants.Scenes.Pizza);
            var pizza = Find<PizzaBitesMasker>();
            Assert.All(pizza.biteMarks, bite => Assert.False(bite.gameObject.activeSelf));

            // Setting eatPizza starts the bites. After 0.4 exactly one bite mark shows, with one
            // of the two bite sounds.
            pizza.eatPizza = true;
            Engine.Run(0.4f);
            Assert.Equal(1, pizza.biteMarks.Count(bite => bite.gameObject.activeSelf));
            Assert.True(Sounding("SFX/Pizza/bite1") || Sounding("SFX/Pizza/bite2"));
            Assert.False(pizza.pizzaEaten);
            // After a further 1.2, every bite mark shows and pizzaEaten is set.
            Engine.Run(1.2f);

            Assert.All(pizza.biteMarks, bite => Assert.True(bite.gameObject.activeSelf));
            Assert.True(pizza.pizzaEaten);
        }

        [Fact]
        public void HighPlatformLandingPlaysItsSoundOnce()
        {
            OpenGarage();
            ScenesManager.Instance.FadeAndLoadSceneAddressable(CR.Constants.Scenes.Fireworks);

            // Waits only for the landing sound. Platform0 is then flagged as played, and two units
            // later Platform1 still is not.
            Assert.True(Engine.RunUntil(() => Sounding("SFX/Destroyer/platform_ground"), 5f));
            Assert.True(GameObject.Find("Platform0").GetComponent<PlatformSound>().alreadyPlayed);
            Engine.Run(2f);
            Assert.False(GameObject.Find("Platform1").GetComponent<PlatformSound>().alreadyPlayed);
        }
    }
}
