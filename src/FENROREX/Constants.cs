/*
 * Holds constants used by the game: layer indices and their bit masks, a 2D collision mask table
 * with a method that applies it, layer numbers for test scenes, an environment count, Resources
 * path prefixes, scene names and sorting layer ids.
 */
using ELLEDEX;
using UnityEngine;


    namespace FENROREX
    {
        public static class Constants
        {
            public static class Layers
            {
                public const int Default = 0;
                public const int TransparentFX = 1;
                public const int Ignore_Raycast = 2;
                public const int Water = 4;
                public const int UI = 5;
                
                /// <summary>
                /// Each mask is 1 shifted by the layer index. For example, Water, 4, gives 16.
                /// </summary>
                public const int DefaultMask = 1 << Default;
                public const int TransparentFXMask = 1 << TransparentFX;
                public const int Ignore_RaycastMask = 1 << Ignore_Raycast;
                public const int WaterMask = 1 << Water;
                public const int UIMask = 1 << UI;

                /// <summary>
                /// One entry per layer index from 0 to 31. -1 has every bit set, so each layer
                /// collides with all layers.
                /// </summary>
                public static readonly int[] LayerCollisionMasks = new[]
                {
                    -1, -1, -1, -1, -1, -1, -1, -1,
                    -1, -1, -1, -1, -1, -1, -1, -1,
                    -1, -1, -1, -1, -1, -1, -1, -1,
                    -1, -1, -1, -1, -1, -1, -1, -1
                };

                /// <summary>
                /// Changes Physics2D's global settings and must be called explicitly. The loop
                /// covers indices 0 to 30.
                /// </summary>
                public static void SetCollisionMatrixFromConstants()
                {
                    for (int i = 0; i < 31; i++)
                    {
                        Physics2D.SetLayerCollisionMask(i, LayerCollisionMasks[i]);
                    }
                }
            }

            public static class LayersTest
            {
                #region Universe Layers

                public const int Floor = 8;
                public const int Wall = 9;
                
                #region Player

                public const int Player = 18;
                public const int NPC = 19;
                public const int plyObject = 20;
                public const int plyItem = 21;
                public const int plyTrigger = 22;

                #endregion
                #endregion
            }

            #region Universe

            public static class Environments
            {
                public const int Length = 12;
            }

            #endregion
            
            public static class Resources
            {
                /// <summary>
                /// Path prefixes ending in a slash.
                /// </summary>
                public const string Letters = "Prefabs/Letters/"; 
                public const string Numbers = "Prefabs/Numbers/"; 
            }

            public static class SceneNames
            {
                public const string TitleMenu = "JALRITO_Temp_Selection_Menu";
                public const string SelectionMenu = "JALRITO_FENROREX_Selection_Menu";
                public const string Game = "FENROREX_Game";
            }

            public static class SortingLayers
            {
                public const int Background = 549174887;
                public const int Default = 0;
                public const int Foreground = -1299175653;
                public const int Effects = 66935395;
            }
        }
    }
