// Stand-in for UnityEngine's Material: keeps its shader, the properties and the keywords set on it, and gives
// them back. Draws nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Properties are kept by property id; the string forms go through Shader.PropertyToID.
    /// A property never set reads as zero.
    /// </summary>
    public class Material : Object
    {
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> TextureScales = new Dictionary<int, Vector2>();
        private readonly HashSet<string> Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        /// <summary>A copy of source: its shader, properties and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            Floats = new Dictionary<int, float>(source.Floats);
            Vectors = new Dictionary<int, Vector4>(source.Vectors);
            Textures = new Dictionary<int, Texture>(source.Textures);
            TextureScales = new Dictionary<int, Vector2>(source.TextureScales);
            Keywords = new HashSet<string>(source.Keywords);
        }

        public Shader shader { get; set; }

        /// <summary>The texture of the _MainTex property.</summary>
        public Texture mainTexture
        {
            get => GetTexture(MainTexId);
            set => SetTexture(MainTexId, value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Floats[nameID] = value;
        public float GetFloat(int nameID) => Floats.TryGetValue(nameID, out float value) ? value : 0f;

        /// <summary>Integers are kept as floats, as the material keeps them.</summary>
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        /// <summary>Colours and vectors share one store, as a colour property reads back as a vector.</summary>
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Vectors.TryGetValue(nameID, out Vector4 value) ? value : default;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Textures[nameID] = value;

        /// <summary>The sub-element picks what a shader samples; the texture is kept as it is.</summary>
        public void SetTexture(string name, RenderTexture value, RenderTextureSubElement element) => SetTexture(name, value);

        public Texture GetTexture(int nameID) => Textures.TryGetValue(nameID, out Texture value) ? value : null;

        public void SetTextureScale(int nameID, Vector2 value) => TextureScales[nameID] = value;

        public void EnableKeyword(string keyword) => Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => Keywords.Remove(keyword);
    }
}
