// Stand-in for UnityEngine's RenderSettings: keeps the scene's lighting and fog values set; lights and draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;

        /// <summary>The flat ambient colour; the same value as ambientSkyColor, as in the engine.</summary>
        public static Color ambientLight { get; set; }

        public static Color ambientSkyColor
        {
            get => ambientLight;
            set => ambientLight = value;
        }

        public static bool fog { get; set; }
    }
}
