// Stand-in for UnityEngine.ScreenCapture (the Unity engine is not on this machine): writes a blank PNG of the screen's size at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        static readonly List<(string path, int superSize)> pending = new List<(string, int)>();

        static ScreenCapture()
        {
            Engine.OnLate(WritePending);
            Engine.OnReset(pending.Clear);
        }

        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize) => pending.Add((filename, Math.Max(1, superSize)));

        // The screen is filled with the main camera's background colour (nothing else is drawn); no folder is created.
        static void WritePending()
        {
            if (pending.Count == 0) return;
            var shots = pending.ToArray();
            pending.Clear();
            Camera cam = Camera.main;
            Color fill = cam != null ? cam.backgroundColor : Color.black;
            fill.a = 1f;
            foreach ((string path, int superSize) in shots)
            {
                try { File.WriteAllBytes(path, ImageCodec.EncodeFilled(Screen.width * superSize, Screen.height * superSize, fill)); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Debug.LogError("Failed to store screen shot (" + path + "): " + e.Message); }
            }
        }
    }
}
