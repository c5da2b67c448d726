/*
 * Holds one terrain texture set of five maps and checks that each map is present, square at the
 * expected size and in the expected format. Validate stores the result, and on failure
 * ValidationError holds the message that RecordError also logs.
 */
using UnityEngine;


namespace IXNOREN.World
{
    #region Class: Terrain Texture Data

    public sealed class TerrainTexture
    {
        public string Id;
        public int Index;

        /// <summary>
        /// The default text stays until a failed validation replaces it; a passing validation does
        /// not reset it.
        /// </summary>
        [HideInInspector]
        public string ValidationError = "This texture has not been validated.";

        private bool IsValid;

        public Texture2D Albedo;
        public Texture2D Normal;
        public Texture2D Roughness;
        public Texture2D Occlusion;
        public Texture2D SlopeAdjustment;

        private bool IsInvalid => IsValid == false;
        
        
        public bool Validate(int dimensions, TextureFormat albedoFormat, TextureFormat normalFormat, TextureFormat roughnessFormat, TextureFormat occlusionFormat, TextureFormat slopeAdjustmentFormat)
        {
            IsValid = OnValidate(dimensions, albedoFormat, normalFormat, roughnessFormat, occlusionFormat, slopeAdjustmentFormat);
            return IsValid;
        }

        private bool OnValidate(int dimensions, TextureFormat albedoFormat, TextureFormat normalFormat, TextureFormat roughnessFormat, TextureFormat occlusionFormat, TextureFormat slopeAdjustmentFormat)
        {
            if (string.IsNullOrEmpty(Id))
            {
                return RecordError("Terrain Texture is invalid: Missing ID.");
            }

            // The && chain stops at the first failing map, so only that map's error is recorded;
            // Albedo is checked first and SlopeAdjustment last.
            return ValidateTexture(Albedo, "Albedo", dimensions, albedoFormat)
                && ValidateTexture(Normal, "Normal", dimensions, normalFormat)
                && ValidateTexture(Roughness, "Roughness", dimensions, roughnessFormat)
                && ValidateTexture(Occlusion, "Occlusion", dimensions, occlusionFormat)
                && ValidateTexture(SlopeAdjustment, "SlopeAdjustment", dimensions, slopeAdjustmentFormat);
        }

        private bool ValidateTexture(Texture2D texture, string type, int dimensions, TextureFormat format)
        {
            if (texture == null)
            {
                return RecordError($"{type} texture is missing.");
            }
            // Both width and height must equal dimensions, so a non-square texture fails here.
            if (texture.width != dimensions || texture.height != dimensions)
            {
                return RecordError($"{type} texture is not ({dimensions} x {dimensions}) in size.");
            }
            if (texture.format != format)
            {
                return RecordError($"{type} texture is not the proper format (Expected: {format}, Is: {texture.format})");
            }

            return true;
        }

        /// <summary>
        /// Returns false so a failed check can return its result directly.
        /// </summary>
        private bool RecordError(string error)
        {
            ValidationError = error;
            Logger.Error($"[{Id}] {error}");
            return false;
        }
    }

    #endregion
}
