// Stand-in for UnityEngine (engine): LayerMask, a layer bit mask, with the project's fixed layer table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Unity's built-in layers, then the layers the game names, in a fixed order so the numbers are stable.
        /// </summary>
        private static readonly string[] s_layerNames = BuildLayerNames();

        private int m_mask;

        public int value
        {
            get { return m_mask; }
            set { m_mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_mask = intVal;
            return mask;
        }

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < s_layerNames.Length; i++)
            {
                if (s_layerNames[i] == layerName) return i;
            }
            return -1;
        }

        /// <summary>The layer's name, or "" for an unnamed layer.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_layerNames.Length) return "";
            return s_layerNames[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        private static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            List<string> gameLayers = new List<string> { "Not Walkable", "Avoid", "Squad", "Triggerable", "BossRender" };
            for (int i = 0; i < gameLayers.Count; i++) names[8 + i] = gameLayers[i];
            return names;
        }
    }
}
