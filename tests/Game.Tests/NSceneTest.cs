using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Part N components live in other parts' scenes: a test builds the scene objects that hold them
    /// and opens that scene, so they wake as a loaded scene's objects do. Screens a test can switch to.
    /// </summary>
    public abstract class NSceneTest : GameTest
    {
        // "phone" is the stand-in's default: 1920x1080 at 401 dpi (16:9, 5.5 in).
        protected static void UseScreen(string screen)
        {
            if (screen == "tablet") { Screen.width = 2048; Screen.height = 1536; Screen.dpi = 264f; }   // 4:3, 9.7 in
            else if (screen == "mid") { Screen.width = 1600; Screen.height = 1000; Screen.dpi = 401f; } // 1.6
            else if (screen == "wide") { Screen.width = 2436; Screen.height = 1125; Screen.dpi = 458f; } // 2.17, 5.9 in
        }

        protected static void OpenScene(Action build)
        {
            Engine.RegisterScene("PartN_Test", build);
            Engine.StartScene("PartN_Test");
            Engine.Step();
        }

        protected static Camera MainCamera(float size = 5f, float x = 0f, float y = 0f)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographicSize = size;
            camera.transform.position = new Vector3(x, y, -10f);
            return camera;
        }

        // A 64x64 pixel sprite at 100 pixels per unit: 0.64 units a side.
        protected static Sprite Art() => Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));

        protected static void Near(Vector3 expected, Vector3 actual, int precision = 3)
        {
            Xunit.Assert.Equal(expected.x, actual.x, precision);
            Xunit.Assert.Equal(expected.y, actual.y, precision);
            Xunit.Assert.Equal(expected.z, actual.z, precision);
        }
    }
}
