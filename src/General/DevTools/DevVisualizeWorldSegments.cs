/*
 * Draws a wire box for each world segment tracked at the chosen SegmentDistance, with one color
 * per state, once the systems report ready. Unloaded segments are drawn first, then deactivated
 * ones, then in-memory ones.
 */
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeWorldSegments : IXNORENBehaviour {
        public IXNOREN.World.WorldSegmentDistance SegmentDistance;
        public bool DrawInMemory = true;
        public UnityEngine.Color InMemoryColor = UnityEngine.Color.white;
        public bool DrawDeactivated = true;
        public UnityEngine.Color DeactivatedColor = UnityEngine.Color.gray;
        public bool DrawUnloaded = true;
        public UnityEngine.Color UnloadedColor = UnityEngine.Color.black;

        private void OnDrawGizmos() {
            if (!SystemsReady()) {
                return;
            }

            if (DrawUnloaded) {
                DrawSegments(WorldSegmentState.Unloaded, UnloadedColor);
            }

            if (DrawDeactivated) {
                DrawSegments(WorldSegmentState.Deactivated, DeactivatedColor);
            } 
            
            if(DrawInMemory) {
                DrawSegments(WorldSegmentState.InMemory, InMemoryColor);
            }
        }
        
        private void DrawSegments(WorldSegmentState state, UnityEngine.Color color) {
            var segments = Systems.World.SegmentTracker.Get(SegmentDistance).GetSegments(state);
            UnityEngine.Gizmos.color = color;

            float hdim = Systems.World.SegmentDimensions * 0.5f;
            // Box half-height covers half the terrain's height range, with a floor of 25. A range
            // of 0 to 200 gives hy 100 centered at cy 100, while a range under 50 still gets a box
            // 50 tall.
            float hy = UnityEngine.Mathf.Max((Systems.World.Terrain.MaxHeight - Systems.World.Terrain.MinHeight) * 0.5f, 25f);
            float cy = Systems.World.Terrain.MinHeight + hy;
            foreach (var segment in segments) {
                // Item1 and Item2 are segment grid indices in X and Z. With SegmentDimensions 64,
                // segment (2, -1) is centered at x 160, z -32.
                float px = Systems.World.SegmentDimensions * segment.Item1 + hdim;
                float pz = Systems.World.SegmentDimensions * segment.Item2 + hdim;
                UnityEngine.Gizmos.DrawWireCube(new(px, cy, pz), new(Systems.World.SegmentDimensions, hy * 2, Systems.World.SegmentDimensions));
            }
        }
    }
}
