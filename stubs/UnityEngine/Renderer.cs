// Stand-in for UnityEngine's Renderer: keeps its materials and bounds. Draws nothing.
namespace UnityEngine
{
    /// <summary>
    /// material and materials hand out this renderer's own copies of the shared materials (made on first use and kept),
    /// as the engine does; sharedMaterial(s) hand out the shared ones. bounds are the world box of the local bounds
    /// (LocalBounds) through the transform, unless a value has been set.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] Materials = new Material[0];
        private bool[] Instanced = new bool[0];
        private Bounds? BoundsOverride;

        /// <summary>This renderer's copy of its first material (null when it has none).</summary>
        public Material material
        {
            get
            {
                if (Materials.Length == 0)
                {
                    return null;
                }
                InstantiateMaterial(0);
                return Materials[0];
            }
            set => sharedMaterial = value;
        }

        /// <summary>This renderer's copies of its materials, in a new array.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < Materials.Length; ++i)
                {
                    InstantiateMaterial(i);
                }
                return (Material[])Materials.Clone();
            }
            set => SetMaterials(value);
        }

        public Material sharedMaterial
        {
            get => Materials.Length > 0 ? Materials[0] : null;
            set
            {
                if (Materials.Length == 0)
                {
                    SetMaterials(new[] { value });
                    return;
                }
                Materials[0] = value;
                Instanced[0] = false;
            }
        }

        /// <summary>The world-space box around the renderer; setting it fixes it at that value.</summary>
        public Bounds bounds
        {
            get => BoundsOverride ?? ToWorldBounds(transform, LocalBounds());
            set => BoundsOverride = value;
        }

        /// <summary>Lets bounds follow the renderer again after a value was set.</summary>
        public void ResetBounds() => BoundsOverride = null;

        /// <summary>The box of what is drawn, in the transform's space: an empty box at its origin unless a kind knows its mesh.</summary>
        protected virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        private void SetMaterials(Material[] value)
        {
            Materials = value != null ? (Material[])value.Clone() : new Material[0];
            Instanced = new bool[Materials.Length];
        }

        private void InstantiateMaterial(int index)
        {
            if (Instanced[index] || Materials[index] == null)
            {
                return;
            }
            var instance = new Material(Materials[index]);
            instance.name = Materials[index].name + " (Instance)";
            Materials[index] = instance;
            Instanced[index] = true;
        }

        /// <summary>The axis-aligned world box around the eight corners of a local box carried through transform.</summary>
        internal static Bounds ToWorldBounds(Transform transform, Bounds local)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
            for (int corner = 0; corner < 8; ++corner)
            {
                var point = new Vector3((corner & 1) == 0 ? min.x : max.x, (corner & 2) == 0 ? min.y : max.y, (corner & 4) == 0 ? min.z : max.z);
                Vector3 world = transform.TransformPoint(point);
                minX = Mathf.Min(minX, world.x);
                minY = Mathf.Min(minY, world.y);
                minZ = Mathf.Min(minZ, world.z);
                maxX = Mathf.Max(maxX, world.x);
                maxY = Mathf.Max(maxY, world.y);
                maxZ = Mathf.Max(maxZ, world.z);
            }
            var result = new Bounds();
            result.SetMinMax(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
            return result;
        }
    }
}
