using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World {

    /// <summary>
    /// Wrapper containing the textures that are available to each terrain instance.
    /// </summary>
    public sealed class TerrainTextures : IXNORENBehaviour {

        /// <summary>
        /// A (temporary) placeholder normal replacement, defined by a "SceneScriptable".
        /// Earlier, the "replacement" textures were specified in the texture array (e.g. "Normal" : null) ...
        /// ... but that defeats the purpose of specifying textures, if some are themselves replacements, right?
        /// ... this generic placeholder lets you quickly generate arrays based on explicitly defined textures.
        /// </summary>
        public Texture2D ReplacementNormal;

        /// <summary>
        /// A (temporary) placeholder roughness replacement, defined by a "SceneScriptable".
        /// Earlier, the "replacement" textures were specified in the texture array (e.g. "Normal" : null) ...
        /// ... but that defeats the purpose of specifying textures, if some are themselves replacements, right?
        /// ... this generic placeholder lets you quickly generate arrays based on explicitly defined textures.
        /// </summary>
        public Texture2D ReplacementRoughness;

        /// <summary>
        /// A (temporary) placeholder ambient occlusion replacement, defined by a "SceneScriptable".
        /// Earlier, the "replacement" textures were specified in the texture array (e.g. "Normal" : null) ...
        /// ... but that defeats the purpose of specifying textures, if some are themselves replacements, right?
        /// ... this generic placeholder lets you quickly generate arrays based on explicitly defined textures.
        /// </summary>
        public Texture2D ReplacementOcclusion;

        /// <summary>
        /// A (temporary) placeholder slope adjustment replacement, defined by a "SceneScriptable".
        /// Earlier, the "replacement" textures were specified in the texture array (e.g. "Normal" : null) ...
        /// ... but that defeats the purpose of specifying textures, if some are themselves replacements, right?
        /// ... this generic placeholder lets you quickly generate arrays based on explicitly defined textures.
        /// </summary>
        public Texture2D ReplacementSlopeAdjustment;

        /// <summary>
        /// The cached albedo (diffuse) texture array.
        /// </summary>
        private Texture2DArray CachedAlbedoArray;

        /// <summary>
        /// The cached normal texture array.
        /// </summary>
        private Texture2DArray CachedNormalArray;

        /// <summary>
        /// The cached roughness texture array.
        /// </summary>
        private Texture2DArray CachedRoughnessArray;

        /// <summary>
        /// The cached ambient occlusion texture array.
        /// </summary>
        private Texture2DArray CachedOcclusionArray;

        /// <summary>
        /// The cached slope adjustment texture array.
        /// </summary>
        private Texture2DArray CachedSlopeAdjustmentArray;

        /// <summary>
        /// The dimensions of every texture.
        /// </summary>
        public int Dimensions = 256;

        /// <summary>
        /// The format of all albedo textures.
        /// </summary>
        public TextureFormat AlbedoFormat = TextureFormat.ARGB32;

        /// <summary>
        /// The format of all normal textures.
        /// </summary>
        public TextureFormat NormalFormat = TextureFormat.DXT5;

        /// <summary>
        /// The format of all roughness textures.
        /// </summary>
        public TextureFormat RoughnessFormat = TextureFormat.ARGB32;

        /// <summary>
        /// The format of all occlusion textures.
        /// </summary>
        public TextureFormat OcclusionFormat = TextureFormat.ARGB32;

        /// <summary>
        /// The format of all slope adjustment textures.
        /// </summary>
        public TextureFormat SlopeAdjustmentFormat = TextureFormat.ARGB32;

        /// <summary>
        /// The texture resource definitions.
        /// </summary>
        [SerializeField]
        public List<TerrainTexture> Textures = new List<TerrainTexture>();

        /// <summary>
        /// <para>Whether the textures have been validated.</para>
        /// <para>Defaults to being invalid.</para>
        /// </summary>
        public bool IsValid { get; private set; } = false;

        /// <summary>
        /// <para>Whether the textures have been invalidated.</para>
        /// <para>Defaults to being valid (not invalid).</para>
        /// </summary>
        private bool IsInvalid => !IsValid;

        /// <summary>
        /// Error message recorded on a failed validation.
        /// </summary>
        private string ValidationError = "Validation has not yet been performed.\n" +
            "Perform validation to ensure that the formats, dimensions, etc. of all textures are correct.";

        /// <summary>
        /// Checks to ensure that all terrain texture textures have the correct format.
        /// </summary>
        public void Validate() {
            // Validation starts optimistic and any single failing texture flips it back, so
            // IsValid is true only when every texture in the list passed.
            IsValid = true;
            // The header is reset on each run so errors from an earlier validation don't pile up;
            // each failure then appends one line to it.
            ValidationError = "One or more textures are invalid!\n";

            // An empty list leaves IsValid true and the error string holding only its header.
            for (var i = 0; i < Textures.Count; i += 1) {
                // Index is rewritten on every run so it always matches the list position, even
                // after textures were added, removed or reordered.
                Textures[i].Index = i;

                // Every texture is checked even after a failure, so the error string names all bad
                // entries rather than just the first.
                if (!Textures[i].Validate(Dimensions,
                  AlbedoFormat,
                  NormalFormat,
                  RoughnessFormat,
                  OcclusionFormat,
                  SlopeAdjustmentFormat)) {
                    RecordValidationError(i);
                    IsValid = false;
                }
            }

            // The ID list is written out whether or not validation passed, so editor tooling sees
            // the current IDs even while some textures are invalid.
            Editor.WriteEditorData(this);
        }

        /// <summary>
        /// Records a validation error for the texture at the given <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The index of the texture that failed validation.</param>
        private void RecordValidationError(int index) {
            // Each line reads like "[2] [grass] <reason>", pairing list position with ID so
            // duplicate or empty IDs can still be told apart.
            ValidationError += $"[{index}] [{Textures[index].Id}] {Textures[index].ValidationError}\n";
        }

        /// <summary>
        /// Returns the index of a texture with a given <paramref name="textureId"/>,
        /// or -1 if no texture with the given <paramref name="textureId"/> exists.
        /// </summary>
        /// <param name="textureId">The texture ID whose index to get.</param>
        /// <returns>The index of the texture with the given <paramref name="textureId"/>, or -1 if none exists.</returns>
        public int GetIndex(string textureId) {
            // Linear scan that returns the first match, so with duplicate IDs the later entries
            // are never found by ID.
            for (var i = 0; i < Textures.Count; i += 1) {
                // Ordinal comparison: IDs are case-sensitive, and a null textureId matches only a
                // texture whose Id is also null.
                if (string.Equals(Textures[i].Id, textureId)) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the index and the terrain texture with a given <paramref name="textureId"/>,
        /// or the tuple (-1, null) if no texture with the given <paramref name="textureId"/> exists.
        /// </summary>
        /// <param name="textureId">The texture ID whose index/texture to get.</param>
        /// <returns>The index of the texture with the given <paramref name="textureId"/>, or -1 if none exists.</returns>
        public (int, TerrainTexture) GetIndexAndTexture(string textureId) {
            var index = GetIndex(textureId);

            // The index is checked against -1 before use so a missing ID yields (-1, null) instead
            // of indexing the list out of range.
            if (index != -1) {
                return (index, Textures[index]);
            }

            return (-1, null);
        }

        /// <summary>
        /// Generate a new array of albedo (diffuse) textures.
        /// </summary>
        /// <returns>A texture array of albedo (diffuse) textures.</returns>
        public Texture2DArray GenerateAlbedoArray() {
            // Albedo has no replacement texture, so every entry must supply its own albedo; the
            // other arrays fall back to the Replacement fields.
            return TextureUtils.CreateTexture2DArray(true,
                Textures.Select(t => t.Albedo).ToList());
        }

        /// <summary>
        /// Generate a new array of normal textures.
        /// </summary>
        /// <returns>A texture array of normal textures.</returns>
        public Texture2DArray GenerateNormalArray() {
            // Slot order follows the Textures list, so a layer in any generated array matches the
            // texture's Index and GetIndex result.
            return TextureUtils.CreateTexture2DArray(true,
                Textures.Select(t => t.Normal ?? ReplacementNormal).ToList());
        }

        /// <summary>
        /// Generate a new array of roughness textures.
        /// </summary>
        /// <returns>A texture array of roughness textures.</returns>
        public Texture2DArray GenerateRoughnessArray() {
            return TextureUtils.CreateTexture2DArray(true,
                Textures.Select(t => t.Roughness ?? ReplacementRoughness).ToList());
        }

        /// <summary>
        /// Generate a new array of ambient occlusion textures.
        /// </summary>
        /// <returns>A texture array of ambient occlusion textures.</returns>
        public Texture2DArray GenerateOcclusionArray() {
            return TextureUtils.CreateTexture2DArray(true,
                Textures.Select(t => t.Occlusion ?? ReplacementOcclusion).ToList());
        }

        /// <summary>
        /// Generate a new array of slope adjustment textures.
        /// </summary>
        /// <returns>A texture array of slope adjustment textures.</returns>
        public Texture2DArray GenerateSlopeAdjustmentArray() {
            return TextureUtils.CreateTexture2DArray(true,
                Textures.Select(t => t.SlopeAdjustment ?? ReplacementSlopeAdjustment).ToList());
        }

        /// <summary>
        /// Gets the cached albedo (diffuse) texture array, or generates and caches the albedo (diffuse) texture array.
        /// </summary>
        /// <returns>A texture array of albedo (diffuse) textures.</returns>
        public Texture2DArray GetCachedAlbedoArray() {
            // Generated once and kept; later edits to Textures or the Replacement fields do not
            // reach an array that is already cached.
            CachedAlbedoArray = CachedAlbedoArray ?? GenerateAlbedoArray();
            return CachedAlbedoArray;
        }

        /// <summary>
        /// Gets the cached normal texture array, or generates and caches the normal texture array.
        /// </summary>
        /// <returns>A texture array of normal textures.</returns>
        public Texture2DArray GetCachedNormalArray() {
            CachedNormalArray = CachedNormalArray ?? GenerateNormalArray();
            return CachedNormalArray;
        }

        /// <summary>
        /// Gets the cached roughness texture array, or generates and caches the roughness texture array.
        /// </summary>
        /// <returns>A texture array of roughness textures.</returns>
        public Texture2DArray GetCachedRoughnessArray() {
            CachedRoughnessArray = CachedRoughnessArray ?? GenerateRoughnessArray();
            return CachedRoughnessArray;
        }

        /// <summary>
        /// Gets the cached ambient occlusion texture array, or generates and caches the ambient occlusion texture array.
        /// </summary>
        /// <returns>A texture array of ambient occlusion textures.</returns>
        public Texture2DArray GetCachedOcclusionArray() {
            CachedOcclusionArray = CachedOcclusionArray ?? GenerateOcclusionArray();
            return CachedOcclusionArray;
        }

        /// <summary>
        /// Gets the cached slope adjustment texture array, or generates and caches the slope adjustment texture array.
        /// </summary>
        /// <returns>A texture array of slope adjustment textures.</returns>
        public Texture2DArray GetCachedSlopeAdjustmentArray() {
            CachedSlopeAdjustmentArray = CachedSlopeAdjustmentArray ?? GenerateSlopeAdjustmentArray();
            return CachedSlopeAdjustmentArray;
        }

        public static class Editor {

            #region Constants
            /// <summary>
            /// File name shared by save and load, so both must use this constant for the IDs to
            /// round-trip.
            /// </summary>
            private const string EditorDataFile = "TerrainTextures.json";
            #endregion

            #region Methods
            internal static void WriteEditorData(TerrainTextures textures) {
                // TextureIds is updated in memory before saving, so it reflects the latest
                // validation even if the save fails.
                TextureIds = textures.Textures.Select(t => t.Id).ToList();
                EditorBridge.SaveEditorData(JsonConvert.SerializeObject(TextureIds), EditorDataFile);
            }
            #endregion

            #region Methods
            public static void LoadEditorData() {
                if (EditorBridge.ReadEditorData(EditorDataFile, out var saveData)) {
                    try {
                        // A malformed file leaves TextureIds at its previous value, because the
                        // assignment is skipped when deserialization throws.
                        TextureIds = JsonConvert.DeserializeObject<List<string>>(saveData);
                    } catch (Exception e) {
                        // The exception is logged and swallowed so a bad editor file does not stop
                        // loading.
                        Logger.CatchMessage(e, "Caught exception while deserializing 'TerrainTextures.json' Editor Data file.");
                    }
                }
            }
            #endregion

            #region Variables
            /// <summary>
            /// Starts as an empty list so readers never get null before any load or write.
            /// </summary>
            public static List<string> TextureIds { get; private set; } = new List<string>();
            #endregion
        }
    }

}
