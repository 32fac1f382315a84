using System.IO;
using UnityEngine;

namespace ELLEDEX
{
    /// <summary>
    /// Shared values of the framework. The nested classes are not static so that the MM.Constants
    /// classes of the same names can derive from them and reach the same members.
    /// </summary>
    public static class Constants
    {
        public class Vectors
        {
            public static readonly Vector3 Zero = Vector3.zero;
            public static readonly Vector3 One = Vector3.one;
            public static readonly Vector3 Up = Vector3.up;
            public static readonly Vector3 Right = Vector3.right;
            public static readonly Vector3 Forward = Vector3.forward;
            // An off-screen parking point; one caller multiplies it by 99999, so it stays moderate.
            public static readonly Vector3 Far = new Vector3(1000f, 1000f, 0f);
            public static readonly Vector3 ThreeSixtyZ = new Vector3(0f, 0f, 360f);
            public static readonly Vector2 One2D = Vector2.one;
            public static readonly Vector2 Half2D = new Vector2(0.5f, 0.5f);
        }

        public class Colors
        {
            public static readonly Color White = Color.white;
            public static readonly Color Black = Color.black;
            public static readonly Color Invisible = new Color(1f, 1f, 1f, 0f);
        }

        public class Quaternions
        {
            public static readonly Quaternion Identity = Quaternion.identity;
        }

        public class Apps
        {
            public enum CurrentAppName { EvraLioWorld, Underwater, Puzzles, ABC, Drawings }

            public const string EvraLioWorld = "EvraLioWorld";
            public const string Underwater = "Underwater";

            /// <summary>
            /// Name of the app that is open, also the first part of its addresses
            /// ("&lt;App&gt;/Addressable_Resources/...").
            /// </summary>
            public static string CurrentApp { get; private set; } = EvraLioWorld;

            public static void SetCurrentApp(CurrentAppName app)
            {
                SetCurrentApp(app.ToString());
            }

            public static void SetCurrentApp(string app)
            {
                CurrentApp = app;
            }
        }

        public class Store
        {
            public const string EvraLioTV = "market://details?id=com.example.games.evraliotv2";
        }

        public class LocalUrls
        {
            /// <summary>
            /// Same folder as JALRITO.Constants.LocalUrls.PersistentDataPath; its writers do not create
            /// it, so it is created here.
            /// </summary>
            public static string PersistentDataPath
            {
                get
                {
                    string path = JALRITO.Constants.LocalUrls.PersistentDataPath;
                    Directory.CreateDirectory(path);
                    return path;
                }
            }
        }
    }
}
