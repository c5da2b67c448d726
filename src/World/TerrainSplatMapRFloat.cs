/*
 * Stores one float per terrain point that packs three terrain texture indices, for the base, low
 * and high layers, into a single six-digit decimal number. The grid is uploaded as an RFloat
 * texture with point filtering. The region and string overloads of SetPixel resolve ids to indices
 * through TerrainTextures and end in the integer overload, which range-checks and encodes.
 * DecodeTextureIndices reverses the packing.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class TerrainSplatMapRFloat : ITerrainSplatMap
    {
        [Title("REFACTOR"), PropertyOrder(1)]
        [ShowInInspector]
        private float[,] Pixels { get; set; }

        [ShowInInspector]
        private int Dimensions { get; set; }

        private TerrainTextures TerrainTextures { get; set; }
        
        public TerrainSplatMapRFloat(int dimensions, TerrainTextures textures)
        {
            Dimensions = dimensions;
            TerrainTextures = textures;
            Pixels = new float[Dimensions, Dimensions];
        }


        public Texture2D ToTexture2D()
        {
            Texture2D texture = TextureUtils.FloatArrayToRFloatTexture(Pixels);
            texture.wrapMode = TextureWrapMode.Clamp;
            // Point filtering keeps neighbouring packed values from being blended, since an
            // averaged number would decode to unrelated indices.
            texture.filterMode = FilterMode.Point;
            texture.Apply();
            return texture;
        }


        /// <summary>
        /// Sets the pixel of a region using the three texture ids.
        /// </summary>
        public void SetPixel(int splatX, int splatY, RegionDescriptor region)
        {
            SetPixel(splatX, splatY, region.BaseLayer.SurfaceDescriptor.TerrainTextureId, region.LowLayer.SurfaceDescriptor.TerrainTextureId, region.HighLayer.SurfaceDescriptor.TerrainTextureId);
        }
        
        /// <summary>
        /// Sets a pixel using the encoded textureId style. Textures must be between 0-99.
        /// </summary>
        public void SetPixel(int splatX, int splatY, string baseId, string lowId, string highId)
        {
            int baseIndex = TerrainTextures.GetIndex(baseId);
            int lowIndex = TerrainTextures.GetIndex(lowId);
            int highIndex = TerrainTextures.GetIndex(highId);
            
            SetPixel(splatX, splatY, baseIndex, lowIndex, highIndex);
        }
        
        
        public void SetPixel(int splatX, int splatY, int baseIndex, int lowIndex, int highIndex)
        {
            // Any index outside 0 to 99 logs an error and leaves the pixel unchanged, because a
            // third digit would spill into the neighbouring index's slot.
            if (baseIndex < 0 || baseIndex > 99)
            {
                Logger.Error($"Splat map index for base layer is out-of-bounds [0, 99] ({baseIndex})");
                return;
            }
            
            if (lowIndex < 0 || lowIndex > 99)
            {
                Logger.Error($"Splat map index for low layer is out-of-bounds [0, 99] ({lowIndex})");
                return;
            }
            
            if (highIndex < 0 || highIndex > 99)
            {
                Logger.Error($"Splat map index for high layer is out-of-bounds [0, 99] ({highIndex})");
                return;
            }
            
            int encoded = EncodeTextureIndices(baseIndex, lowIndex, highIndex);
            // Indexed as [x, y], unlike the flat row-major arrays of the other splat maps. The
            // largest code, 999999, is below 2^24, so a float stores every code exactly.
            Pixels[splatX, splatY] = encoded;
        }



        /// <summary>
        /// Encodes three texture indices (0-99) into a single integer 000000 pattern.
        /// </summary>
        public static int EncodeTextureIndices(int i0, int i1, int i2)
        {
            // Each index takes two decimal digits: base 12, low 5 and high 7 give 120507.
            return (i0 * 10000) + (i1 * 100) + i2;
        }

        /// <summary>
        /// Decodes three texture indices (0-99) from a singular integer 000000 value.
        /// </summary>
        public static (int i0, int i1, int i2) DecodeTextureIndices(int encoded)
        {
            // For 120507: 120507 / 10000 is 12, 1205 % 100 is 5, and 120507 % 100 is 7.
            int i0 = (encoded / 10000);
            int i1 = (encoded / 100) % 100;
            int i2 = (encoded % 100);
            return (i0, i1, i2);
        }
        
        
        
        
        
        
    }
}
