using Sirenix.OdinInspector;
using UnityEngine;

namespace IXNOREN.World
{
    /// <summary>
    /// Represents a texture that is created by a system, such as wind direction. 
    /// </summary>
    public abstract class DynamicTerrainTexture
    {
        [ShowInInspector]
        public Scene Scene { get; }
        
        [ShowInInspector]
        public Texture2D Texture { get; private set; }

        
        /// <summary>
        /// The texture has no mipmaps; subclasses fill and Apply it themselves.
        /// </summary>
        public DynamicTerrainTexture(Scene scene, int width, int height, TextureFormat format = TextureFormat.ARGB32)
        {
            this.Scene = scene;
            this.Texture = new Texture2D(width, height, format, false);
        }



        public abstract void OnUpdate(float delta);
    }
}
