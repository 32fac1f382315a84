/*
 * Holds project-wide static constants. These are scene names with an enum-to-name lookup, sorting
 * layer IDs, and physics layer indices and bit masks, plus a table that rewrites the 2D collision
 * matrix. It also holds in-app product IDs, store links, and data folder paths that differ between
 * the editor and a device build. Nothing holds state except the read-only mask table.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using DORVEVO.Manager;

namespace DORVEVO.Constants
{
    public static class SceneNames
    {
        public const string MainMenu = "JALRITO_Underwater_Main_Menu";
        public const string ScenesManager = "ScenesManager";
        public const string SummerMap = "Underwater_Summer_Map";
        public const string WinterMap = "Underwater_Winter_Map";
        public const string NightMap = "Underwater_Night_Map";
        public const string AlienMap = "Underwater_Alien_Map";

        public const string MinigameCooking = "Underwater_Minigame_Cooking";
        public const string MinigameBubbles = "Underwater_Minigame_Colors";
        public const string MinigameConnections = "Underwater_Minigame_Connections";
        public const string MinigameSandCastles = "Underwater_Minigame_Sandcastles";

        public const string Paintshop = "Underwater_Paintshop";

        public const string MapSceneKey = "Map";
        public const string MinigameKey = "Minigame";

        /// <summary>
        /// The enum order differs from the string constants above: ManagerScene is first, so its
        /// numeric value is 0.
        /// </summary>
        public enum SceneName
        {
            ManagerScene,

            MainMenu,
            SummerMap,
            WinterMap,
            NightMap,
            AlienMap,


            MinigameCooking,
            MinigameBubbles,
            MinigameConnections,
            MinigameSandcastles,
            Paintshop
        }


        /// <summary>
        /// Maps each enum value to its scene name string. A value outside the enum, such as
        /// (SceneName)99, falls back to the main menu.
        /// </summary>
        public static string GetSceneFromEnum(SceneName sceneName)
        {
            switch(sceneName)
            {
                case SceneName.MainMenu:
                    return MainMenu;
                case SceneName.ManagerScene:
                    return ScenesManager;

                case SceneName.SummerMap:
                    return SummerMap;

                case SceneName.WinterMap:
                    return WinterMap;

                case SceneName.NightMap:
                    return NightMap;

                case SceneName.AlienMap:
                    return AlienMap;

                case SceneName.MinigameCooking:
                    return MinigameCooking;

                case SceneName.MinigameBubbles:
                    return MinigameBubbles;

                case SceneName.MinigameConnections:
                    return MinigameConnections;

                case SceneName.MinigameSandcastles:
                    return MinigameSandCastles;

                case SceneName.Paintshop:
                    return Paintshop;

                default:
                    return MainMenu;
            }
        }
    }

    public static class Layers
    {
        /// <summary>
        /// Members carry raw sorting layer IDs, compared as ints in GetSortingLayerFromID, so they
        /// must match the IDs in the project's layer settings.
        /// </summary>
        public enum SortingLayer
        {
            FarBackground = -1057830587,
            NearBackground = 646721715,
            Default = 0,
            Carl = -932262067,
            Foreground = 349158945,
            Effects = -31481815
        }

        /// <summary>
        /// Checks each member in turn. An ID that matches none also returns Default, so callers
        /// cannot tell an unknown layer apart from the Default layer with ID 0.
        /// </summary>
        public static SortingLayer GetSortingLayerFromID(int sortingLayerID)
        {
            if (((int)SortingLayer.Effects).Equals(sortingLayerID))
            {
                return SortingLayer.Effects;
            }
            else if (((int)SortingLayer.Carl).Equals(sortingLayerID))
            {
                return SortingLayer.Carl;
            }
            else if (((int)SortingLayer.Default).Equals(sortingLayerID))
            {
                return SortingLayer.Default;
            }
            else if (((int)SortingLayer.FarBackground).Equals(sortingLayerID))
            {
                return SortingLayer.FarBackground;
            }
            else if (((int)SortingLayer.Foreground).Equals(sortingLayerID))
            {
                return SortingLayer.Foreground;
            }
            else if (((int)SortingLayer.NearBackground).Equals(sortingLayerID))
            {
                return SortingLayer.NearBackground;
            }

            return SortingLayer.Default;
            
        }

        /// <summary>
        /// Physics layer indices; each Mask constant below sets the single bit for its layer, for
        /// example playerMask = 1 &lt;&lt; 8 = 256.
        /// </summary>
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int Ignore_Raycast = 2;
        public const int Water = 4;
        public const int UI = 5;
        public const int player = 8;
        public const int pasive_animation = 9;
        public const int active_animation = 10;
        public const int unselectable = 11;
        public const int active_animation_reset = 12;

        public const int DefaultMask = 1 << Default;
        public const int TransparentFXMask = 1 << TransparentFX;
        public const int Ignore_RaycastMask = 1 << Ignore_Raycast;
        public const int WaterMask = 1 << Water;
        public const int UIMask = 1 << UI;
        public const int playerMask = 1 << player;
        public const int pasive_animationMask = 1 << pasive_animation;
        public const int active_animationMask = 1 << active_animation;
        public const int unselectableMask = 1 << unselectable;
        public const int active_animation_resetMask = 1 << active_animation_reset;

        /// <summary>
        /// Holds 32 entries, one collision mask per layer index, passed to
        /// Physics2D.SetLayerCollisionMask. A value of -1 has every bit set, so that layer collides
        /// with all layers.
        /// </summary>
        public readonly static int[] LayerCollisionMasks =
        {
            -1,
            -5943,
            -3,
            -1,
            -3,
            -5891,
            -1,
            -1,
            -35,
            -5155,
            -4643,
            -4097,
            -3619,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1,
            -1
        };

        /// <summary>
        /// Writes entries 0 through 30 of LayerCollisionMasks into the 2D physics collision matrix
        /// at runtime, replacing what the project settings configured for those layers.
        /// </summary>
        public static void SetCollisionMatrixFromConstants()
        {
            for (int i = 0; i < 31; i++)
            {
                Physics2D.SetLayerCollisionMask(i, LayerCollisionMasks[i]);
            }
        }
    }

    public static class IAP
    {
        public static string kPlatformPrefix
        {
            get
            {
                return "market://";
            }
        }
        /// <summary>
        /// These are the product IDs for each purchasable map and for the full bundle. Each has a
        /// separate _sales variant ID below.
        /// </summary>
        public const string kWinterProduct = "cs_winter_product";
        public const string kNightProduct = "cs_night_product";
        public const string kAlienProduct = "cs_alien_product";
        public const string kFullProduct = "cs_full_product";

        public const string kWinterProductSales = "cs_winter_product_sales";
        public const string kNightProductSales = "cs_night_product_sales";
        public const string kAlienProductSales = "cs_alien_product_sales";
        public const string kFullProductSales = "cs_full_product_sales";

        public static string kTomStoreUrl => "market://details?id=com.example.games.towtruck&referrer=utm_source%3DExampleTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DTowTruck%26utm_campaign%3DOtherGames";
        public static string kCarlStoreUrl => "market://details?id=com.example.games.supertruck.roadworks&referrer=utm_source%3DExampleTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DRoadworks%26utm_campaign%3DOtherGames";
        public const string kRemoteLocalizationLink = "";
    }

    public static class LocalUrls
    {
        /// <summary>
        /// Folder with erasable permanent data (highscores, player preferences...)
        /// </summary>
        public static string PersistentErasableDataPath
        {
            get
            {
                // In the editor, the files go under the project's Assets folder in DataTest
                // instead of the device persistent folder. Both branches end with a slash, so
                // callers can append a file name directly.
                if (Application.isEditor)
                {
                    return Application.dataPath + "/DataTest/Client/";
                }

                return Application.persistentDataPath + "/Client/";
            }
        }

        public static string PersistentDataPath
        {
            get
            {
                if (Application.isEditor)
                {
                    return Application.dataPath + "/DataTest/Data/";
                }

                return Application.persistentDataPath + "/Data/";
            }
        }
    }
}
