// Stand-in for UnityEngine.LayerMask (the Unity engine is not on this machine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Stand-in only: the project's 32 layer names (index = layer), settable; Unity's built-in ones by default.
        public static readonly string[] StandInLayerNames = DefaultLayerNames();

        public static void StandInResetLayerNames() => DefaultLayerNames().CopyTo(StandInLayerNames, 0);

        static string[] DefaultLayerNames()
        {
            var names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(StandInLayerNames, layerName);
        }

        public static string LayerToName(int layer) =>
            layer >= 0 && layer < 32 ? StandInLayerNames[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // A null array throws NullReferenceException here, unlike Unity, which throws
            // ArgumentNullException.
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
