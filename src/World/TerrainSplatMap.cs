/*
 * Holds a four-channel splat map for one terrain segment, where each pixel selects one of up to
 * four regions by setting a single RGBA channel to 1 and the others to 0. SetRegionDescriptor
 * binds a region to channel 0 to 3, and SetPixel paints a pixel with that channel's colour.
 * ToTexture2D uploads the pixel array to a new clamped RGBA32 texture without mipmaps.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class TerrainSplatMap : ITerrainSplatMap
    {
        public static readonly Color SplatR = new Color(1, 0, 0, 0);
        public static readonly Color SplatG = new Color(0, 1, 0, 0);
        public static readonly Color SplatB = new Color(0, 0, 1, 0);
        public static readonly Color SplatA = new Color(0, 0, 0, 1);
        
        
        
        [PropertyOrder(2)]
        [ShowInInspector]
        public Color[] Pixels { get; private set; }
        
        public RegionDescriptor Region0 { get; private set; }
        public RegionDescriptor Region1 { get; private set; }
        public RegionDescriptor Region2 { get; private set; }
        public RegionDescriptor Region3 { get; private set; }

        public int TerrainDimensions { get; private set; }
        
        
        public TerrainSplatMap(int terrainDimensions)
        {
            TerrainDimensions = terrainDimensions;
            Pixels = new Color[TerrainDimensions * TerrainDimensions];
        }


        public Texture2D ToTexture2D()
        {
            // A new texture is created on every call; with Pixels of length TerrainDimensions
            // squared, SetPixels fills it row by row, with row 0 at the bottom.
            Texture2D texture = new Texture2D(TerrainDimensions, TerrainDimensions, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.SetPixels(Pixels);
            texture.Apply();
            return texture;
        }


        public void SetRegionDescriptor(int splatChannel, RegionDescriptor regionDescriptor)
        {
            // Channels other than 0 to 3 are ignored, and no region changes.
            switch (splatChannel)
            {
                case 0:
                    Region0 = regionDescriptor;
                    break;
                case 1:
                    Region1= regionDescriptor;
                    break;
                case 2:
                    Region2 = regionDescriptor;
                    break;
                case 3:
                    Region3 = regionDescriptor;
                    break;
            }
        }
        /// <summary>
        /// Sets the pixel of a splat map at the specified location/channel to full influence whilst zeroing the other channels.
        /// </summary>
        public void SetPixel(int splatX, int splatY, int splatChannel)
        {
            // Pixels are row-major; with TerrainDimensions 64, splatX 3 and splatY 2 write entry
            // 131.
            switch (splatChannel)
            {
                case 0:
                    Pixels[splatY * TerrainDimensions + splatX] = SplatR;
                    break;
                case 1:
                    Pixels[splatY * TerrainDimensions + splatX] = SplatG;
                    break;
                case 2:
                    Pixels[splatY * TerrainDimensions + splatX] = SplatB;
                    break;
                case 3:
                    Pixels[splatY * TerrainDimensions + splatX] = SplatA;
                    break;
                // Any channel outside 0 to 3 falls back to the red channel, the same as channel 0.
                default:
                    Pixels[splatY * TerrainDimensions + splatX] = SplatR;
                    break;
            }
        }
        
        
        
        
        
        
        
        
    }
}
