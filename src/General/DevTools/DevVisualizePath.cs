/*
 * Requests a navigation path between two transforms, times the request, and draws the resulting
 * points, the segments between them and both endpoints as gizmos. Generate starts the request with
 * OnPathComplete as the callback, which stops the stopwatch and logs the status and duration.
 * Update reruns Generate every RefreshRateSeconds while AutoRefresh is on. Drawing reads whatever
 * Path last came back, and only once it reports ready.
 */
using System.Diagnostics;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizePath : IXNORENBehaviour {
        public UnityEngine.Transform Start;
        public UnityEngine.Transform End;
        public float RefreshRateSeconds = 0.5f;
        public UnityEngine.Color StartPointColor = Colors.FromHex("#525AFF");
        public UnityEngine.Color EndPointColor = Colors.FromHex("#42C253");
        public UnityEngine.Color LineColor = Colors.FromHex("#FF8A1F");
        public UnityEngine.Color PointColor = Colors.FromHex("#E85910");
        public bool ApplyRaycastModifier;
        public bool AutoRefresh;

        private NavigationPath Path;

        private Stopwatch GenerationTime;

        private float LastRefreshTime;

        private void Update() {
            if (!AutoRefresh) {
                return;
            }

            // With the default 0.5 s rate, a refresh at time 10.0 blocks the next one until time
            // passes 10.5. LastRefreshTime starts at 0, so the first refresh waits for more than
            // 0.5 s of game time.
            if(UnityEngine.Time.time - LastRefreshTime > RefreshRateSeconds) {
                LastRefreshTime = UnityEngine.Time.time;
                Generate();
            }
        }

        private void Generate() {
            if (Start == null) {
                return;
            }

            // A missing End falls back to this object's transform, and that assignment persists
            // for later runs.
            if (End == null) {
                End = transform;
            }

            GenerationTime = Stopwatch.StartNew();

            Path = Systems.World.Navigation.RequestPath(Start.position, End.position, OnPathComplete, ApplyRaycastModifier);

            if (Path == null) {
                Logger.Error("Failed to generate path.");
                GenerationTime.Stop();
            }
        }

        private void OnPathComplete() {
            GenerationTime.Stop();
            Logger.Info($"({Path.Status}) Generated path from {Start.position} to {End.position} in {GenerationTime.ElapsedMilliseconds} ms.");
        }

        private void OnDrawGizmos() {
            if (Start == null || End == null) {
                return;
            }

            // Paths with status CompleteInvalid are not drawn, while both endpoints are drawn
            // regardless.
            if (Path != null && Path.IsReady && Path.Status != NavigationPath.PathStatus.CompleteInvalid) {
                UnityEngine.Gizmos.color = LineColor;
                for (int i = 0; i < Path.Points.Count - 1; i++) {
                    UnityEngine.Gizmos.DrawLine(Path.Points[i], Path.Points[i + 1]);
                }

                UnityEngine.Gizmos.color = PointColor;
                for (int i = 0; i < Path.Points.Count; i++) {
                    UnityEngine.Gizmos.DrawSphere(Path.Points[i], 0.2f);
                }
            }

            UnityEngine.Gizmos.color = StartPointColor;
            UnityEngine.Gizmos.DrawSphere(Start.position, 0.25f);

            UnityEngine.Gizmos.color = EndPointColor;
            UnityEngine.Gizmos.DrawSphere(End.position, 0.25f);
        }
    }
}
