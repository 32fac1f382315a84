/*
 * Maps scene identities and physics layers to the literal values the engine expects. Scenes keeps
 * each scene name as a string, plus an enum in a different order, and GetSceneString translates
 * from the enum to the string. Layers gives each layer index and its matching bitmask, where every
 * mask is one shifted left by the index: Water is layer 4, so WaterMask is 1 << 4 = 16. It also
 * holds a table of per-layer collision masks that SetCollisionMatrixFromConstants pushes into the
 * 2D physics settings.
 */
namespace CR.Constants
{
    using UnityEngine;

    public static class Scenes
    {
        public const string TitleScreen = "JALRITO_Game_Selection";
        public const string Garage = "JALRITO_Roadworks_SecondMenu";
        public const string ScenesManager = "ScenesManager";
        public const string Road = "Roadworks_Game";
        public const string Fireworks = "Roadworks_Destroyer";
        public const string Carwash = "Roadworks_Lavomatic";
        public const string Pizza = "Roadworks_Pizza";
        public const string Paintshop = "Roadworks_Paintshop";


        /// <summary>
        /// The enum values run from 0 to 7 in this order, with ScenesManager first, so they do not
        /// follow the order of the string constants above.
        /// </summary>
        public enum ScenesNames
        {
            ScenesManager,
            TitleScreen,
            Garage,
            Road,
            Fireworks,
            Carwash,
            Pizza,
            Paintshop
        }

        /// <summary>
        /// Any value outside the eight named members, such as a cast from an out-of-range int,
        /// falls to the default branch and yields the ScenesManager scene instead of throwing.
        /// </summary>
        public static string GetSceneString(ScenesNames name)
        {
            switch (name)
            {
                case ScenesNames.ScenesManager: return ScenesManager;
                case ScenesNames.TitleScreen: return TitleScreen;
                case ScenesNames.Garage: return Garage;
                case ScenesNames.Road: return Road;
                case ScenesNames.Fireworks: return Fireworks;
                case ScenesNames.Carwash: return Carwash;
                case ScenesNames.Pizza: return Pizza;
                case ScenesNames.Paintshop: return Paintshop;
                default: return ScenesManager;
            }
        }
    }

    public static class Layers
    {
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int Ignore_Raycast = 2;
        public const int Water = 4;
        public const int UI = 5;
        public const int GroundForWheels = 8;
        public const int CarBody = 9;
        public const int Onlygroundcollide = 10;
        public const int MainCar = 11;
        public const int NoCarCol = 12;
        public const int EventObjects = 13;
        public const int SlowCarLayer = 14;
        public const int MovableBridge = 15;
        public const int DiggingCarLayer = 16;
        public const int InteractableObject = 17;
        public const int PNJ = 18;
        public const int InteractableObjectGroundOnly = 19;
        public const int MudNoCol = 20;
        public const int Mud = 21;
        public const int CollideOnlyMainCar = 22;
        public const int CollideOnlyDefault = 23;
        public const int Tool = 24;
        public const int Ramp = 25;
        public const int Minigame = 26;
        public const int CarlTriggerLayer = 27;
        public const int MudNoColNoBlur = 28;
        public const int DefaultMask = 1;
        public const int TransparentFXMask = 2;
        public const int Ignore_RaycastMask = 4;
        public const int WaterMask = 16;
        public const int UIMask = 32;
        public const int GroundForWheelsMask = 256;
        public const int CarBodyMask = 512;
        public const int OnlygroundcollideMask = 1024;
        public const int MainCarMask = 2048;
        public const int NoCarColMask = 4096;
        public const int EventObjectsMask = 8192;
        public const int SlowCarLayerMask = 16384;
        public const int MovableBridgeMask = 32768;
        public const int DiggingCarLayerMask = 65536;
        public const int InteractableObjectMask = 131072;
        public const int PNJMask = 262144;
        public const int InteractableObjectGroundOnlyMask = 524288;
        public const int MudNoColMask = 1048576;
        public const int MudMask = 2097152;
        public const int CollideOnlyMainCarMask = 4194304;
        public const int CollideOnlyDefaultMask = 8388608;
        public const int ToolMask = 16777216;
        public const int RampMask = 33554432;
        public const int MinigameMask = 67108864;
        public const int CarlTriggerLayerMask = 134217728;
        public const int MudNoColNoBlurMask = 268435456;

        /// <summary>
        /// Holds one entry per layer index. Entry n is handed to Physics2D as the set of layers
        /// that layer n collides with, where bit k stands for layer k.
        /// </summary>
        public static readonly int[] LayerCollisionMasks = {-172549155, -469761848, -450215971, -1, -450871331, -469761848, -1, -1, -433150499, -291255587, -436108836, -446559523, -466964259, -433573412, -467270968, -467363896, -467269943, -292856883, -299777591, -435539508, -466616119, -181011491, -452982584, -461241655, -463468323, -468834360, -134217729, -536476984, -467664695, -1, -1, -1};

        /// <summary>
        /// Replaces the 2D collision matrix at runtime for layers 0 through 30 using the table, so
        /// settings made only in the editor's physics settings are overwritten when this runs.
        /// </summary>
        public static void SetCollisionMatrixFromConstants()
        {
            for (int i = 0; i < 31; i++)
                Physics2D.SetLayerCollisionMask(i, LayerCollisionMasks[i]);
        }
    }
}
