using DORVEVO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Opens an Underwater minigame from the summer map's minigame menu as the player does; the locked
    /// ones after a subscription bought through the paywall the locked button opens.
    /// </summary>
    public abstract class UnderwaterMinigameTest : UnderwaterTest
    {
        protected void OpenMinigame(string button, string scene, bool subscribe = false)
        {
            OpenSummerMap();
            var menus = Find<MapUIMenuController>();
            FirstTouch(menus);
            Assert.True(UIClick.Click(menus.minigamesTopMenu.gameObject));
            Engine.Run(1.5f);
            GameObject load = menus.minigamesCanvas.Find(button).gameObject;
            if (subscribe)
            {
                Assert.True(UIClick.Click(load));
                Engine.Run(1f);
                StandInStore.ApproveNextPurchase();
                Assert.True(UIClick.Click(GameObject.Find("BuyMonthly")));
                Engine.Run(1f);
                Calculator.Answer(right: true);
                Engine.Run(1f);
            }
            Assert.True(UIClick.Click(load));
            WaitForScene(scene);
            Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));
            // The map logs an error of its own as it unloads; the tests read only the minigame's.
            Engine.Errors.Clear();
        }

        /// <summary>
        /// A touch at a world point, held for a few frames.
        /// </summary>
        protected static void TapAt(Vector3 world) => Pointer.Tap(ScreenOf(world.x, world.y));

        /// <summary>
        /// Presses at one world point, moves through the others (resting a quarter second on each) and lifts.
        /// </summary>
        protected static void DragThrough(params Vector3[] points)
        {
            Pointer.Down(ScreenOf(points[0].x, points[0].y));
            Engine.Step(3);
            for (int p = 1; p < points.Length; p++)
                for (int i = 1; i <= 35; i++)
                {
                    Vector3 at = Vector3.Lerp(points[p - 1], points[p], Mathf.Min(1f, i / 20f));
                    Pointer.Move(ScreenOf(at.x, at.y) + Vector2.up * (i % 2));
                    Engine.Step();
                }
            Pointer.Up();
            Engine.Step(2);
        }
    }
}
