// Stand-in for UnityEngine's Texture: the base of textures, with size, filter and wrap modes.
namespace UnityEngine
{
    /// <summary>
    /// Base class for textures.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        public virtual int mipmapCount => 1;

        public virtual bool isReadable => true;
    }
}
