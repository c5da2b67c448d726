/*
 * Editor debug aid that keeps a dynamic navigation path between two transforms up to date every
 * frame. It draws two gizmos: the direction the path gives from this object's position, and a cube
 * on the nearest path point. Update creates the path once both endpoints exist, then pushes their
 * positions and the current time into it. OnDrawGizmos only reads the path that Update has built,
 * so nothing is drawn before the first Update with both endpoints set.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeDynamicPath : IXNORENBehaviour {
        public Transform PathStart;
        public Transform PathEnd;
        public bool UpdatePeriodically;
        public bool UpdateOnEndMovement = true;
        public bool XZOnly = true;
        public Color ArrowColor = Color.yellow;
        public float ArrowLength = 1f;
        public float ArrowYOffset = 1f;

        private IXNOREN.World.DynamicNavigationPath Path;

        private void Update() {
            if (PathStart == null || PathEnd == null) {
                return;
            }

            // The path is built once with the flag values of that moment, so changing
            // UpdatePeriodically or UpdateOnEndMovement later has no effect on it.
            if (Path == null) {
                Path = new IXNOREN.World.DynamicNavigationPath(Systems.World.Navigation, UpdatePeriodically, UpdateOnEndMovement, true);
            }

            Path.Start = PathStart.position;
            Path.End = PathEnd.position;
            Path.Update(Time.time);
        }

        private void OnDrawGizmos() {
            if (Path == null) {
                return;
            }

            var dir = Path.GetDirection(transform.position, out _);
            if (IXNOREN.Utils.MathUtils.IsZero(dir, 0.0001f)) {
                return;
            }

            Gizmos.color = ArrowColor;

            if (Path.ActivePath.GetNearestPointOnPath(transform.position, out var index, out var d, out var p)) {
                Gizmos.DrawCube(Path.ActivePath.Points[index], new(0.25f, 0.25f, 0.25f));
            }

            if (XZOnly) {
                dir = dir.xnz();
            }

            var position = transform.position + new Vector3(0, ArrowYOffset, 0);
            var dirScaled = dir * ArrowLength;
            Gizmos.DrawLine(position, position + dirScaled);
        }
    }
}
