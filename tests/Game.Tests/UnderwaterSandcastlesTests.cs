/*
 * Plays the Sandcastles minigame through pointer drags and taps, and checks how castle pieces are
 * offered, fitted, rejected and hinted, and how a shark detail reacts. OpenSandcastles loads the
 * scene and stores the controller and the first castle in fields that every test then uses. Block
 * waits until the current pieces sit in their slots and touch is allowed again, so no drag is sent
 * while pieces are still moving.
 */
using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class UnderwaterSandcastlesTests : UnderwaterMinigameTest
    {
        MinigameSandcastlesController game;
        /// <summary>
        /// Keeps pointing at the first castle even after a new one appears, which lets a test wait
        /// for that castle to be destroyed.
        /// </summary>
        SandcastleDecorator castle;

        void OpenSandcastles()
        {
            OpenMinigame("Sandcastles", "Underwater_Minigame_Sandcastles", subscribe: true);
            game = Find<MinigameSandcastlesController>();
            // The castle appears after the scene loads, so the test waits up to one second for it.
            Assert.True(Engine.RunUntil(() => Find<SandcastleDecorator>() != null, 1f));
            castle = Find<SandcastleDecorator>();
        }

        // Waits until the current block's pieces have slid into their slots and touch is back.
        SandcastleDecorator.Decoration Block()
        {
            SandcastleDecorator.Decoration block = castle.GetCurrentDecoration();
            // The row is every random object marked selected, plus the block's own piece. Each
            // must reach the slot at its indexPosition, and Unity's Vector3 == allows a tiny
            // tolerance in that comparison.
            Transform[] row = game.randomObjects.Where(d => d.GetComponent<DecorationElement>().selected).Append(block.decoration).ToArray();
            Assert.True(Engine.RunUntil(() => (bool)Engine.Get(castle, "m_allowTouch") &&
                row.All(piece => piece.position == game.positions[piece.GetComponent<DecorationElement>().indexPosition].position), 6f));
            return block;
        }

        [Fact]
        public void FittingEachPieceOnItsSilhouetteBuildsTheCastleThenStarsAndANewCastle()
        {
            OpenSandcastles();
            Assert.False(PlayerController.GameObject.activeSelf);
            // After 3.5 seconds the castle has settled at y = 0, to two decimal places.
            Engine.Run(3.5f);
            Assert.Equal(0f, castle.transform.position.y, 2);

            // Each castle here is finished after three blocks.
            for (int i = 0; i < 3; i++)
            {
                SandcastleDecorator.Decoration block = Block();
                // The piece to fit is on layer 10, and its silhouette is fully opaque.
                Assert.Equal(10, block.decoration.gameObject.layer);
                Assert.Equal(1f, block.silhouette.GetComponent<SpriteRenderer>().color.a, 2);
                // Decoys are the random objects left of x = 20. There are exactly two, and none
                // shares the block's id, so only the block's own piece fits the silhouette.
                Transform[] decoys = game.randomObjects.Where(d => d.position.x < 20f).ToArray();
                Assert.Equal(2, decoys.Length);
                Assert.All(decoys, d => Assert.NotEqual(block.elementId, d.GetComponent<DecorationElement>().id));
                Assert.Contains(block.decoration.position, game.positions.Select(p => p.position));

                // Dropping the piece on its silhouette snaps it there and gives it its target
                // scale within 0.7 seconds.
                DragThrough(block.decoration.position, block.silhouette.position);
                Engine.Run(0.7f);
                Assert.Equal(block.silhouette.position, block.decoration.position);
                Assert.Equal(block.targetScale, block.decoration.localScale);
            }

            // Finishing the castle plays the stars' action animation with a gold or silver skin. A
            // differently named castle then appears, the score rises, and the old castle is
            // destroyed.
            Engine.Run(0.5f);
            SkeletonAnimation stars = game.stars_animation;
            Assert.Equal("action", stars.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Contains(stars.skeleton.Skin.Name, new[] { "gold", "silver" });
            string built = castle.name;
            Engine.Run(2.5f);
            SandcastleDecorator next = Object.FindObjectsOfType<SandcastleDecorator>().Single(c => c != castle);
            Assert.NotEqual(built, next.name);
            Assert.True(Engine.RunUntil(() => ScoreManager.Score > 0, 4f));
            Assert.True(Engine.RunUntil(() => castle == null, 2f));
            Assert.Empty(Engine.Errors);
        }
    

        [Fact]
        public void AWrongPieceOrAPieceLetGoGoesBackToItsSlot()
        {
            OpenSandcastles();
            SandcastleDecorator.Decoration block = Block();
            Transform decoy = game.randomObjects.First(d => d.position.x < 20f);
            Vector3 slot = decoy.position;

            // Dropping a decoy on the silhouette plays the wrong-shape sound and sends the decoy
            // back to its slot with its collider enabled again.
            DragThrough(slot, block.silhouette.position);
            Assert.NotNull(Sound("minigames/sandcastles/minigame_sandcastles_wrong_shape"));
            Engine.Run(0.7f);
            Assert.True(slot == decoy.position);
            Assert.True(decoy.GetComponent<Collider2D>().enabled);

            // The right piece let go 4 units above its slot, away from the silhouette, also
            // returns and stays the current decoration.
            Vector3 piece = block.decoration.position;
            DragThrough(piece, piece + new Vector3(0f, 4f, 0f));
            Engine.Run(0.7f);
            Assert.True(piece == block.decoration.position);
            Assert.Same(block.decoration, castle.GetCurrentDecoration().decoration);
        }

        [Fact]
        public void IdleSandcastlesShowsTheFingerGlidingFromThePieceToItsSilhouette()
        {
            OpenSandcastles();
            SpriteRenderer finger = game.tutorialFinger;
            Assert.False(finger.gameObject.activeSelf);
            SandcastleDecorator.Decoration block = Block();
            // The finger hint shows only once the block is ready. It reaches the silhouette within
            // 4 seconds with its trail shown, then is back on the piece within 2 seconds more.
            Assert.True(finger.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => Vector3.Distance(block.silhouette.position, finger.transform.position) < 0.4f, 4f));
            Assert.True(game.tutorialTrail.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => finger.transform.position == block.decoration.position, 2f));

            Vector3 piece = block.decoration.position;
            // Pressing on the piece hides the finger within three steps. The pointer is released
            // at the end so the press does not stay held.
            Pointer.Down(ScreenOf(piece.x, piece.y));
            Engine.Step(3);
            Assert.False(finger.gameObject.activeSelf);
            Pointer.Up();
        }

        [Fact]
        public void ASharkDetailRisesWhenTappedAndSinksBackIgnoringTapsMeanwhile()
        {
            OpenSandcastles();
            Transform fin = Find<SharkDetailSandcastlesMinigame>().transform;
            // A tap raises the fin to local y = 1 in half a second. A tap while it is up changes
            // nothing, and after a second it is back at zero and stays there.
            TapAt(fin.position);
            Engine.Run(0.5f);
            Assert.Equal(new Vector3(0f, 1f, 0f), fin.localPosition);
            TapAt(fin.position);
            Engine.Run(1f);
            Assert.Equal(Vector3.zero, fin.localPosition);
            Engine.Run(1f);
            Assert.Equal(Vector3.zero, fin.localPosition);
        }
    }
}
