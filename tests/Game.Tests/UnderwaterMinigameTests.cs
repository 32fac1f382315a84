/*
 * Plays the connections minigame after opening it from the summer map menu through OpenMinigame.
 * Each test waits for currentConnectionPiece, then gives the shape 2 s to arrive before touching
 * it. Points are traced with DragThrough or tapped one by one with TapAt. The last test checks
 * that the locked buttons open the paywall and leave the map loaded.
 */
using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class UnderwaterMinigameTests : UnderwaterMinigameTest
    {
        [Fact]
        public void ConnectingTheDotsInOrderRevealsTheCreatureAndGivesStars()
        {
            OpenMinigame("Connections", "Underwater_Minigame_Connections");
            var game = Find<MinigameConnectionsController>();
            // The shape must arrive at the origin within 2 s after being created; point positions
            // are read only after that.
            Assert.True(Engine.RunUntil(() => game.currentConnectionPiece != null, 2f));
            ConnectPointsCreator shape = game.currentConnectionPiece;
            Engine.Run(2f);
            Assert.Equal(Vector3.zero, shape.transform.position);
            Vector3[] points = shape.points.Select(p => p.transform.position).ToArray();
            // Drags through every point and back to the first, which closes the loop.
            DragThrough(points.Concat(new[] { points[0] }).ToArray());
            Assert.True(shape.inEndingConnected);
            // Closing leaves currentPointIndex equal to the point count, with each line vertex 1
            // to n-1 on its point's x.
            Assert.Equal(shape.points.Length, shape.currentPointIndex);
            for (int i = 1; i < points.Length; i++)
                Assert.Equal(points[i].x, shape.lineRenderer.GetPosition(i).x, 3);
            Assert.True(game.background.enabled);
            Assert.Equal(points[0], game.SelectedNumberOutline.position);

            Engine.Run(1.1f);
            // After 1.1 s the closing vertex, index n, must have reached the first point's x.
            Assert.Equal(points[0].x, shape.lineRenderer.GetPosition(points.Length).x, 3);
            Assert.True(Engine.RunUntil(() => ScoreManager.Score > 0, 8f));
            var counter = game.GetComponent<MinigameCounter>();
            Assert.Equal("minigame_", counter.minigameCode);
            // The added counter starts after the first shape has counted itself, and clears that count.
            Assert.Equal(0, counter.totalTimesPlayed);
            // The reveal ends with the shader alpha at 1, the ending animation flagged, and the
            // line faded to alpha 0.
            Assert.True(Engine.RunUntil(() => shape.shaderController.alpha == 1f, 4f));
            Assert.True(shape.inEndingAnimation);
            Assert.Equal(0f, shape.lineRenderer.startColor.a, 3);

            string first = shape.name;
            // A tap at (-10, 8) sends the finished shape off to x beyond 30 and brings a new
            // piece. The counter then records one play, a game time between 0 and 1, and stars
            // equal to the score.
            TapAt(new Vector3(-10f, 8f, 0f));
            Engine.Run(2.5f);
            Assert.True(shape.transform.position.x > 30f);
            Assert.NotSame(shape, game.currentConnectionPiece);
            Assert.Equal(1, counter.totalTimesPlayed);
            Assert.InRange(counter.currentGameTime, 0f, 1f);
            Assert.Equal(ScoreManager.Score, counter.collectedStars);
            // The old shape must be destroyed within 4 s and replaced by a differently named piece
            // with the background off.
            Assert.True(Engine.RunUntil(() => shape == null, 4f));
            Assert.NotEqual(first, game.currentConnectionPiece.name);
            Assert.False(game.background.enabled);
            // The old shape's end leaves the new one's first point pulsing.
            Transform pulsing = game.currentConnectionPiece.points[0].transform;
            // The extremes start at 9 and 0, so the first sample sets both. A spread above 0.05
            // over 40 frames shows the scale is pulsing.
            float smallest = 9f, largest = 0f;
            for (int i = 0; i < 40; i++) { Engine.Step(); smallest = Mathf.Min(smallest, pulsing.localScale.x); largest = Mathf.Max(largest, pulsing.localScale.x); }
            Assert.True(largest - smallest > 0.05f);
            Assert.Empty(Engine.Errors);
        }
    

        [Fact]
        public void AWrongNumberWigglesAndTappingEachNextPointClosesTheShapeWithTapsShutOut()
        {
            OpenMinigame("Connections", "Underwater_Minigame_Connections");
            var game = Find<MinigameConnectionsController>();
            Assert.True(Engine.RunUntil(() => game.currentConnectionPiece != null, 2f));
            ConnectPointsCreator shape = game.currentConnectionPiece;
            Engine.Run(2f);
            Transform number = shape.points[2].number.transform;

            // Tapping point 2 first must rotate its number, play the incorrect sound and keep the
            // index at -1. The rotation must return to 0 within 0.5 s.
            TapAt(shape.points[2].transform.position);
            Assert.NotEqual(0f, number.eulerAngles.z);
            Assert.NotNull(Sound("minigames/connections/minigame_connections_incorrect"));
            Assert.Equal(-1, shape.currentPointIndex);
            Engine.Run(0.5f);
            Assert.Equal(0f, number.eulerAngles.z, 3);

            // Tapping each point in order, 1 s apart, closes the shape. A later tap on point 2
            // must then neither wiggle it nor stop the ending animation.
            foreach (ConnectionsPoint point in shape.points)
            {
                TapAt(point.transform.position);
                Engine.Run(1f);
            }
            Assert.Equal(shape.points.Length, shape.currentPointIndex);
            Assert.True(game.background.enabled);
            TapAt(shape.points[2].transform.position);
            Assert.Equal(0f, number.eulerAngles.z, 3);
            Assert.True(Engine.RunUntil(() => shape.inEndingAnimation, 6f));
        }
    

        [Fact]
        public void IdleConnectionsShowsTheFingerGlidingToTheNextPointUntilTouched()
        {
            OpenMinigame("Connections", "Underwater_Minigame_Connections");
            var game = Find<MinigameConnectionsController>();
            Assert.True(Engine.RunUntil(() => game.currentConnectionPiece != null, 2f));
            ConnectPointsCreator shape = game.currentConnectionPiece;
            // The finger is still hidden at 2 s and must appear within 2 more. It starts within
            // 0.2 of point 0 and 1.5 s later is closer to point 1 than half the gap, while opaque
            // and with the trail active.
            SpriteRenderer finger = game.tutorialFinger;
            Engine.Run(2f);
            Assert.False(finger.gameObject.activeSelf);

            Assert.True(Engine.RunUntil(() => finger.gameObject.activeSelf, 2f));
            Vector3 first = shape.points[0].transform.position, next = shape.points[1].transform.position;
            Assert.True(Vector3.Distance(first, finger.transform.position) < 0.2f);
            Engine.Run(1.5f);
            Assert.True(Vector3.Distance(next, finger.transform.position) < Vector3.Distance(first, next) / 2f);
            Assert.True(finger.color.a > 0.9f);
            Assert.True(game.tutorialTrail.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => finger.color.a < 0.1f, 3f));

            // The finger must fade below 0.1 within 3 s. A tap on the first point then hides it at
            // once and sets the index to 0.
            TapAt(first);
            Assert.False(finger.gameObject.activeSelf);
            Assert.Equal(0, shape.currentPointIndex);
        }
    

        [Fact]
        public void LockedMinigamesOpenThePaywallAndLoadNothing()
        {
            OpenSummerMap();
            var menus = Find<MapUIMenuController>();
            FirstTouch(menus);
            Assert.True(UIClick.Click(menus.minigamesTopMenu.gameObject));
            Engine.Run(1.5f);
            // Each locked button must show GetFullVersionTools without starting a scene load,
            // leaving Underwater_Summer_Map current.
            foreach (string locked in new[] { "Colors", "Cooking", "Sandcastles" })
            {
                Assert.True(UIClick.Click(menus.minigamesCanvas.Find(locked).gameObject));
                Engine.Run(1f);
                Assert.True(UIManager.GetFullVersionTools.gameObject.activeSelf);
                Assert.False(ScenesManager.Instance.IsLoadingScene);
                Assert.Equal("Underwater_Summer_Map", ScenesManager.Instance.CurrentSceneName);
            }
        }
    }
}
