/*
 * Tests of the Colors underwater minigame, opened with OpenMinigame from UnderwaterMinigameTest,
 * with the controller's private fields read by reflection. They follow a round: the asked colour
 * on the stain and the shark, five bubbles with fixed hues, wrong and right taps, the shark
 * eating, then coins, score and a fresh round. They also cover the idle tutorial finger, the
 * shark's spin and eye tracking, and a drifting bubble's range.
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
    public class UnderwaterColorsTests : UnderwaterMinigameTest
    {
        MinigameBubblesControllerV2 game;
        MinigameBubbleSpawned[] bubbles;

        void OpenColors()
        {
            OpenMinigame("Colors", "Underwater_Minigame_Colors", subscribe: true);
            game = Find<MinigameBubblesControllerV2>();
            // m_bubbles is private; the tests hold the array because they tap bubbles by index.
            bubbles = (MinigameBubbleSpawned[])Engine.Get(game, "m_bubbles");
        }

        [Fact]
        public void TheSharkEatsTheAskedColourAndTheRoundEndsWithStarsAndANewRound()
        {
            OpenColors();
            Assert.False(PlayerController.GameObject.activeSelf);
            // After 2 seconds the asked colour (220, 40, 40) is on both the stain and the shark.
            // Bubbles 0 and 2 share hue 0, which matches m_colorsLeft of 2; taps on exactly those
            // two end the round.
            Engine.Run(2f);
            var stain = (SVGRenderer)Engine.Get(game, "m_requestedSpriteRenderer");
            Assert.Equal((Color)new Color32(220, 40, 40, 255), stain.color);
            var shark = (SVGColorSubstitution)Engine.Get(game, "m_sharkColors");
            Assert.Equal(new Color32(220, 40, 40, 255), shark.ColorsToChange[0].newColor);
            Assert.Equal(new[] { 0f, 0.6f, 0f, 0.15f, 0.35f }, bubbles.Select(b => b.hueController.hue));
            Assert.Equal(2, (int)Engine.Get(game, "m_colorsLeft"));
            Assert.Contains(bubbles[0].insideObjectRenderer.sprite.name, new[] { "stain_round", "stain_star" });

            // Bubble 1 (hue 0.6) is wrong. Its content becomes Dynamic and falls, the incorrect
            // sound plays, and the count stays at 2.
            TapAt(bubbles[1].transform.position);
            Assert.Equal(RigidbodyType2D.Dynamic, bubbles[1].insideObjectRenderer.GetComponent<Rigidbody2D>().bodyType);
            Assert.NotNull(Sound("minigames/colors/minigame_colors_incorrect"));
            Assert.Equal(2, (int)Engine.Get(game, "m_colorsLeft"));

            GameObject sharkObject = (GameObject)Engine.Get(game, "m_shark");
            // A right tap explodes the bubble and keeps its content kinematic. The shark opens its
            // mouth and within 0.7 seconds is less than 2 units from the bubble.
            TapAt(bubbles[0].transform.position);
            Assert.True(bubbles[0].exploded);
            Assert.Equal(RigidbodyType2D.Kinematic, bubbles[0].insideObjectRenderer.GetComponent<Rigidbody2D>().bodyType);
            Assert.Equal("shark_open_mouth", ((SVGRenderer)Engine.Get(game, "m_sharkRenderer")).vectorGraphics.name);
            Engine.Run(0.7f);
            Assert.True(Vector3.Distance(sharkObject.transform.position, bubbles[0].transform.position) < 2f);
            Engine.Run(1.5f);

            Vector3 start = sharkObject.transform.position;
            // The second asked bubble ends the round. Coins spawn, bubbles 3 and 4 burst with
            // their content falling, the shark tilts, the score rises, and the shark ends left of
            // where it started.
            TapAt(bubbles[2].transform.position);
            Engine.Run(1.2f);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CoinSpawner>() != null, 1f));
            Assert.True(bubbles[3].exploded && bubbles[4].exploded);
            Assert.Equal(RigidbodyType2D.Dynamic, bubbles[4].insideObjectRenderer.GetComponent<Rigidbody2D>().bodyType);
            Engine.Run(1.2f);
            Assert.NotEqual(0f, sharkObject.transform.eulerAngles.z);
            Assert.True(Engine.RunUntil(() => ScoreManager.Score > 0, 4f));
            Assert.True(sharkObject.transform.position.x < start.x);

            // A new round has begun: no bubble is exploded, at least one colour is asked, and the
            // play counter reads 2.
            Assert.DoesNotContain(bubbles, b => b.exploded);
            Assert.True((int)Engine.Get(game, "m_colorsLeft") >= 1);
            Assert.Equal(2, game.minigameCounter.totalTimesPlayed);
            Assert.Empty(Engine.Errors);
        }
    

        [Fact]
        public void IdleColorsPointsTheFingerAtAnAskedBubbleUntilABubbleIsTapped()
        {
            OpenColors();
            GameObject tutorial = game.tutorialGroup;
            // When idle, the tutorial appears within 3 seconds over bubble 0, an asked bubble. Its
            // finger reaches full alpha 0.7 seconds later.
            Assert.True(Engine.RunUntil(() => tutorial.activeSelf, 3f));
            Assert.Equal(bubbles[0].transform.position, tutorial.transform.position);
            Engine.Run(0.7f);
            Assert.Equal(1f, game.tutorialFinger.color.a, 2);

            // A tap hides the tutorial and resets the finger alpha. It stays hidden for 4.8
            // seconds and returns within the next 0.5.
            TapAt(bubbles[2].transform.position);
            Assert.False(tutorial.activeSelf);
            Assert.Equal(0f, game.tutorialFinger.color.a);
            Engine.Run(4.8f);
            Assert.False(tutorial.activeSelf);
            Assert.True(Engine.RunUntil(() => tutorial.activeSelf, 0.5f));
        }

        [Fact]
        public void TheIdleSharkSpinsWhenTappedAndItsEyeFollowsTheFinger()
        {
            OpenColors();
            // Waits 3.5 seconds so the shark is idle. A tap turns it at least 30 degrees within
            // 0.2 seconds, and it is back at 0 by 0.6.
            Engine.Run(3.5f);
            var body = (SVGRenderer)Engine.Get(game, "m_sharkRenderer");
            TapAt(body.transform.position);
            Engine.Run(0.2f);
            Assert.InRange(body.transform.eulerAngles.z, 30f, 330f);
            Engine.Run(0.4f);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, body.transform.eulerAngles.z), 1);

            var eye = (Transform)Engine.Get(game, "m_sharkEye");
            var rest = (Vector3)Engine.Get(game, "m_eyeStartLocalPos");
            // The finger is held 8 units above the eye and jiggled by 0.1 each frame to keep move
            // events coming. After 90 frames the eye sits 0.3 above its rest position, with x
            // unchanged.
            Pointer.Down(ScreenOf(eye.position.x, eye.position.y + 8f));
            for (int i = 0; i < 90; i++) { Pointer.Move(ScreenOf(eye.position.x, eye.position.y + 8f + (i % 2) * 0.1f)); Engine.Step(); }
            Assert.Equal(rest.y + 0.3f, eye.localPosition.y, 2);
            Assert.Equal(rest.x, eye.localPosition.x, 2);
            Pointer.Up();
        }
    

        [Fact]
        public void ADriftingBubblePingPongsOnEachAxisByItsTimeAndDistance()
        {
            OpenColors();
            Transform bubble = Find<BubbleTweenMovement>().transform;
            // Over 600 frames the bubble ranges from its start at (-18, -8) to 2 higher in x and 4
            // higher in y.
            Vector3 start = new Vector3(-18f, -8f, 0f);
            Vector3 low = bubble.position, high = bubble.position;
            for (int i = 0; i < 600; i++)
            {
                Engine.Step();
                low = Vector3.Min(low, bubble.position);
                high = Vector3.Max(high, bubble.position);
            }
            Assert.Equal(start.x, low.x, 1);
            Assert.Equal(start.x + 2f, high.x, 1);
            Assert.Equal(start.y, low.y, 1);
            Assert.Equal(start.y + 4f, high.y, 1);
        }
    }
}
