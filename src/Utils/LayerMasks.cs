/*
 * Holds layer indices and builds 32-bit layer bitmasks from them. Only sets bit 1 << layer for
 * each listed layer, Except inverts that, and the static fields precompute the masks used
 * elsewhere.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class LayerMasks
    {
        /// <summary>
        /// -1 has all 32 bits set, so it matches every layer.
        /// </summary>
        public const int All = -1;

        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int IgnoreRaycast = 2;
        public const int Terrain = 3;
        public const int Water = 4;
        public const int UI = 5;
        public const int Volume = 6;
        public const int Buildable = 7;
        public const int Player = 8;
        public const int Outline = 9;
        public const int TerrainHeightmapCapture = 10;
        public const int Sky = 11;
        public const int LightSource = 12;
        public const int BlocksNavigation = 13;


        /// <summary>
        /// For example, Only(Default, Buildable) is 1 | 128 = 129. Repeating a layer changes
        /// nothing because bits are OR-ed, and no layers gives 0.
        /// </summary>
        public static int Only(params int[] layers)
        {
            int mask = 0;
            for (int i = 0; i < layers.Length; i++)
                mask |= 1 << layers[i];

            return mask;
        }

        /// <summary>
        /// Except() with no layers gives ~0 = -1, the same as All.
        /// </summary>
        public static int Except(params int[] layers) => ~Only(layers);

        public static LayerMask ToLayerMask(this int mask) => new LayerMask() { value = mask };

        /// <summary>
        /// These are static readonly rather than const because they come from method calls. They
        /// are computed once, when the class is first used.
        /// </summary>
        public static readonly int ExceptPlayerVolumeRaycast = Except(Player, Volume, IgnoreRaycast);
        public static readonly int ExceptPlayerVolumeRaycastTerrain = Except(Player, Volume, IgnoreRaycast, Terrain);
        public static readonly int ExceptVolumeTerrain = Except(Volume, Terrain);
        public static readonly int ExceptVolumeTerrainBuildable = Except(Volume, Terrain, Buildable);
        public static readonly int OnlyBuildable = Only(Buildable);
        public static readonly int OnlyDefaultBuildableNavigation = Only(Default, Buildable, BlocksNavigation);
        public static readonly int BlocksVisiblity = Only(Default, Terrain, Buildable, BlocksNavigation);
    }
}
