/*
 * On every physics step after navigation reports ready, copies the inspector toggles into
 * WorldGraph's static debug options, so the graph's own debug drawing follows them. Before
 * readiness, those options are left unchanged.
 */
using IXNOREN.World.Navigation.WorldGraph;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeNavigationGraph : IXNORENBehaviour {
        public bool VisualizeGraph = true;
        public bool DrawAllTerrainConnections = true;
        public UnityEngine.Vector3 DrawTerrainConnectionsAlongDirection = new(1f, 0f, 0f);

        private void FixedUpdate() {
            if (NavigationReady()) {
                WorldGraph.DebugOptions.DrawGraph = VisualizeGraph;
                WorldGraph.DebugOptions.DrawAllTerrainConnections = DrawAllTerrainConnections;
                WorldGraph.DebugOptions.DrawTerrainConnectionsAlongDirection = DrawTerrainConnectionsAlongDirection;
            }
        }
    }
}
