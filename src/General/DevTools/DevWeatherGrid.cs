/*
 * Exposes the local wind and the weather grid for inspection. Once the scene is ready, every frame
 * samples the wind direction at the player's position and can draw it as an arrow one unit above
 * the player. The 5-by-5 grid of weather profile names and intensities is refreshed only on frames
 * where IsThrottled returns false, with throttling on and a 1-second wait configured.
 */
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class DevWeatherGrid : IXNORENBehaviour {
        public bool DrawWindIndicator = true;
        public float WindIndicatorLength = 3f;
        public UnityEngine.Color WindIndicatorColor = UnityEngine.Color.blue;
        public UnityEngine.Vector2 LocalWindDir;
        public string[,] Profiles = new string[5, 5];
        public float[,] Intensities = new float[5, 5];
        public float AverageIntensity;

        public override bool ShouldThrottle => true;

        public override float ThrottleWait => 1f;
    
        private void Update() {
            if(!SceneReady()) {
                return;
            }

            UpdateWind();

            if(IsThrottled()) {
                return;
            }
            
            UpdateWeatherGrid();
        }
        
        private void UpdateWind() {
            var pos = Systems.PlayerData.PlayerGo.transform.position;
            LocalWindDir = Scene.Environment.Wind.GetWindDirection(pos);

            if (DrawWindIndicator) {
                var start = pos.AddY(1f);
                // The 2D wind vector's y maps onto world Z. The arrow is that vector scaled by
                // WindIndicatorLength without normalizing, so its length also reflects the wind
                // vector's magnitude.
                var dir = new UnityEngine.Vector3(LocalWindDir.x, 0f, LocalWindDir.y);
                var len = dir * WindIndicatorLength;
                global::Drawing.Draw.Arrow(start, start + len, WindIndicatorColor);
            }
        }

        private void UpdateWeatherGrid() {
            AverageIntensity = 0f;
            for (int y = 0; y < 5; y++) {
                for (int x = 0; x < 5; x++) {
                    var (profileName, intensity) = Scene.Environment.Weather.LocalWeatherGrid.GetWeatherProfileAndIntensity(x, y);
                    Profiles[x, y] = profileName;
                    Intensities[x, y] = intensity;
                    AverageIntensity += intensity;
                }
            }

            // Averages the 25 summed cells; for example, twelve cells at 1 and the rest at 0 give
            // 0.48.
            AverageIntensity /= 25f;
        }
    }
}
