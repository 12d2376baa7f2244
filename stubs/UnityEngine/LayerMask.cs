// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers.
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        /// <summary>
        /// Only the built-in names are known here; Unity also finds the layers named in the
        /// project's settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < Names.Length; i++)
                if (Names[i] != null && Names[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < Names.Length && Names[layer] != null ? Names[layer] : string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
