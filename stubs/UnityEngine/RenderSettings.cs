// Stand-in for UnityEngine's RenderSettings: keeps the scene's lighting and fog values set; lights and draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static bool fog { get; set; }
    }
}
