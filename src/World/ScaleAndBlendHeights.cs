/*
 * Rescales and blends a local heightmap into a world heightmap on the GPU through one material
 * whose shader keywords select the scale and blend mode. The array overload checks that both
 * arrays are Dimensions square. When clamped scaling with Set or None blending needs no shader, it
 * takes a plain block copy. Otherwise it uploads both arrays as RFloat textures, renders a
 * Dimensions square quad and reads the result back into the destination. The texture overload
 * skips the checks and the shortcut and renders straight into the destination texture.
 */
using System;
using UnityEngine;

using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class ScaleAndBlendHeights
    {
        /// <summary>
        /// Null until FetchMaterial creates one from the shader, unless the constructor copied an
        /// override. Instantiate gives a private copy, so the textures and keywords set here leave
        /// the passed asset untouched.
        /// </summary>
        private Material ScaleAndBlendMaterial;

        /// <summary>
        /// Side length in texels that both arrays must have and that the rendered texture is given.
        /// </summary>
        private int Dimensions;

        public ScaleAndBlendHeights(int dimensions, Material materialOverride = null)
        {
            Dimensions = dimensions;
            if (materialOverride != null)
            {
                ScaleAndBlendMaterial = UnityEngine.Object.Instantiate(materialOverride);
            }
        }

        public bool Execute(float[,] source, float[,] destination, float localMin, float localMax, Texture2D scalingMap, ScaleMode scaleMode, Texture2D blendingMap, BlendMode blendMode, float blendModifier, ThreadPool threads = null)
        {
            if (!ValidateInput(source, destination)) return Error("Invalid input to ScaleAndBlendHeights.");
            // When the shortcut applies, CanDirectCopy has already overwritten destination with
            // source, so returning here is the whole result.
            if (CanDirectCopy(source, destination, scaleMode, blendMode)) return true;
            if (!FetchMaterial()) return Error("Failed to fetch ScaleAndBlend material.");
            ConfigureMaterial(source, destination, localMin, localMax, scalingMap, scaleMode, blendingMap, blendMode, blendModifier);

            var tmp = RenderScreenQuad.Blit(ScaleAndBlendMaterial, Dimensions, Dimensions, 0, TextureFormat.RFloat, RenderTextureFormat.RFloat);

            // The readback replaces destination's contents, which were already uploaded as the
            // world texture. The thread pool, when given, is passed on to the readback.
            if (threads != null) TextureUtils.FillFloatArrayFromRFloatTexture(tmp, destination, threads);
            else TextureUtils.FillFloatArrayFromRFloatTexture(tmp, destination);
            UnityEngine.Object.DestroyImmediate(tmp);
            // Both heightmap textures were created by ConfigureMaterial for this call only. They
            // are fetched back from the material and destroyed after the readback, so each call
            // frees its uploads.
            UnityEngine.Object.DestroyImmediate(ScaleAndBlendMaterial.GetTexture(ShaderIds.LocalHeightmap));
            UnityEngine.Object.DestroyImmediate(ScaleAndBlendMaterial.GetTexture(ShaderIds.WorldHeightmap));
            

            return true;
        }

        public bool Execute(Texture2D source, Texture2D destination, float localMin, float localMax, Texture2D scalingMap, ScaleMode scaleMode, Texture2D blendingMap, BlendMode blendMode, float blendModifier)
        {
            // Here destination supplies the world heights to the shader and also receives the
            // rendered result, and no size checks are made.
            if(!FetchMaterial()) return Error("Failed to fetch ScaleAndBlend material.");
            ConfigureMaterial(source, destination, localMin, localMax, scalingMap, scaleMode, blendingMap, blendMode, blendModifier);
            RenderScreenQuad.Blit(ScaleAndBlendMaterial, destination, 0, RenderTextureFormat.RFloat);
            return true;
        }

        private bool ValidateInput(float[,] source, float[,] destination)
        {
            if (source == null) return Error("Provided source array is null.");
            if (destination == null) return Error("Provided destination array is null.");
            // Both arrays must match Dimensions exactly on both axes. The first failure is logged
            // and returns false.
            if (source.GetLength(0) != Dimensions || source.GetLength(1) != Dimensions) return Error($"Invalid source dimensions of {source.GetLength(0)} x {source.GetLength(1)}. Expected {Dimensions} x {Dimensions}.");
            if (destination.GetLength(0) != Dimensions || destination.GetLength(1) != Dimensions) return Error($"Invalid source dimensions of {destination.GetLength(0)} x {destination.GetLength(1)}. Expected {Dimensions} x {Dimensions}.");

            return true;
        }

        private bool CanDirectCopy(float[,] source, float[,] destination, ScaleMode scaleMode, BlendMode blendMode)
        {
            if (scaleMode == ScaleMode.Clamped && (blendMode == BlendMode.Set || blendMode == BlendMode.None))
            {
                // Copies sizeof(float) * Dimensions * Dimensions bytes, so for Dimensions 512 that
                // is 4 * 512 * 512 = 1,048,576 bytes. Buffer.BlockCopy treats the two-dimensional
                // float arrays as contiguous primitive data.
                Buffer.BlockCopy(source, 0, destination, 0, sizeof(float) * Dimensions * Dimensions);
                return true;
            }

            return false;
        }

        private bool FetchMaterial()
        {
            if (ScaleAndBlendMaterial == null)
            {
                ScaleAndBlendMaterial = new Material(Shader.Find("IXNOREN/ScaleAndBlend"));
            }

            // Reports whether a material exists after the lazy creation, so Execute can log and
            // stop instead of configuring a null material.
            return ScaleAndBlendMaterial != null;
        }

        private void ConfigureMaterial(float[,] source, float[,] destination, float localMin, float localMax, Texture2D scalingMap, ScaleMode scaleMode, Texture2D blendingMap, BlendMode blendMode, float blendModifier)
        {
            var localTexture = source.FloatArrayToRFloatTexture();
            var worldTexture = destination.FloatArrayToRFloatTexture();
            ScaleAndBlendMaterial.SetTexture(ShaderIds.LocalHeightmap, localTexture);
            ScaleAndBlendMaterial.SetTexture(ShaderIds.WorldHeightmap, worldTexture);
            ConfigureMaterialCommon(localMin, localMax, scalingMap, scaleMode, blendingMap, blendMode, blendModifier);
        }

        private void ConfigureMaterial(Texture2D source, Texture2D destination, float localMin, float localMax, Texture2D scalingMap, ScaleMode scaleMode, Texture2D blendingMap, BlendMode blendMode, float blendModifier)
        {
            ScaleAndBlendMaterial.SetTexture(ShaderIds.LocalHeightmap, source);
            ScaleAndBlendMaterial.SetTexture(ShaderIds.WorldHeightmap, destination);
            ConfigureMaterialCommon(localMin, localMax, scalingMap, scaleMode, blendingMap, blendMode, blendModifier);
        }

        private void ConfigureMaterialCommon(float localMin, float localMax, Texture2D scalingMap, ScaleMode scaleMode, Texture2D blendingMap, BlendMode blendMode, float blendModifier)
        {
            // Missing maps fall back to a white texture, so the shader samples a uniform map
            // instead of an unbound one.
            ScaleAndBlendMaterial.SetTexture(ShaderIds.ScalingMap, scalingMap ?? TextureUtils.White);
            ScaleAndBlendMaterial.SetTexture(ShaderIds.BlendingMap, blendingMap ?? TextureUtils.White);
            ScaleAndBlendMaterial.SetVector(ShaderIds.LocalHeightMinMax, new Vector2(localMin, localMax));
            ScaleAndBlendMaterial.SetFloat(ShaderIds.BlendModifier, blendModifier);

            // Every scale and blend keyword is turned off first because the material is reused
            // across calls; without this, keywords from an earlier mode would stay enabled beside
            // the new one. A mode with no case below, such as BlendMode.None, leaves its group all
            // disabled.
            ScaleAndBlendMaterial.DisableKeywords("SCALE_CLAMPED", "SCALE_LERPED");
            ScaleAndBlendMaterial.DisableKeywords("BLEND_SET", "BLEND_ADD", "BLEND_SUBTRACT", "BLEND_MULTIPLY", "BLEND_MIN", "BLEND_MAX", "BLEND_INTERPOLATE");

            switch (scaleMode)
            {
                case ScaleMode.Clamped:
                    ScaleAndBlendMaterial.EnableKeyword("SCALE_CLAMPED");
                    break;
                case ScaleMode.Scaled:
                    ScaleAndBlendMaterial.EnableKeyword("SCALE_LERPED");
                    break;
            }

            switch (blendMode)
            {
                case BlendMode.Set:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_SET");
                    break;
                case BlendMode.Add:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_ADD");
                    break;
                case BlendMode.Subtract:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_SUBTRACT");
                    break;
                case BlendMode.Multiply:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_MULTIPLY");
                    break;
                case BlendMode.Min:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_MIN");
                    break;
                case BlendMode.Max:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_MAX");
                    break;
                case BlendMode.Interpolate:
                    ScaleAndBlendMaterial.EnableKeyword("BLEND_INTERPOLATE");
                    break;
            }
        }

        private bool Error(string message)
        {
            // Logs with a class prefix and returns false, so callers can write return Error(...)
            // as their failure result.
            Logger.Error($"[ScaleAndBlendHeights] {message}");
            return false;
        }
    }
}
