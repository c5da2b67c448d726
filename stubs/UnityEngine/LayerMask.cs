// Stand-in for UnityEngine's LayerMask: a 32-bit mask of layers, made from an int, and the lookup of a
// layer's index by its name.
namespace UnityEngine
{
    /// <summary>
    /// One bit per layer (bit n for layer n).
    /// </summary>
    public struct LayerMask
    {
        // Unity's built-in layer names by index; the other user layers of the project are defined in project
        // settings, which are not part of the game's scripts.
        private static readonly string[] BuiltInLayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        private int Mask;

        public int value
        {
            get => Mask;
            set => Mask = value;
        }

        /// <summary>The index of the layer named layerName, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < BuiltInLayerNames.Length; i++)
            {
                if (BuiltInLayerNames[i] != null && BuiltInLayerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static implicit operator LayerMask(int intVal) => new LayerMask { Mask = intVal };
    }
}
