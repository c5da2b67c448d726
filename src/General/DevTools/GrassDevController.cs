/*
 * Every frame, pushes the main camera's forward vector and a packed wind vector to global shader
 * properties. The wind vector holds the normalized direction's X and Z in x and y, the speed in z
 * and the strength in w. For example, a direction of (3, 0, 4) becomes (0.6, 0.8, speed,
 * strength).
 */
using IXNOREN.General.Rendering;
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class GrassDevController : IXNORENBehaviour {
        public UnityEngine.Vector3 WindDirection = new(1f, 0f, 0f);
        public float WindSpeed = 1f;
        public float WindStrength = 0.1f;

        private void Update() {
            var wind = new UnityEngine.Vector4 {
                x = WindDirection.normalized.x,
                y = WindDirection.normalized.z,
                z = WindSpeed,
                w = WindStrength
            };

            UnityEngine.Shader.SetGlobalVector(ShaderIds.CameraForwardVec, UnityEngine.Camera.main.transform.forward);
            UnityEngine.Shader.SetGlobalVector(ShaderIds.IXNORENWind, wind);
        }
    }
}
