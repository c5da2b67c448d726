/*
 * Base for movement actions that follow a pathfinding route. Subclasses supply the destination,
 * and GetMovementDirection turns it into a steering direction on each update. The path object is
 * created on first use from the world's navigation system and the inspector settings, then kept
 * for the task's lifetime. Each call passes it the current position and destination, lets it
 * update (forcibly when asked), and reads the direction from the current position.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.World;
using Drawing;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Actions
{
    public abstract class NavigationAction : IXNORENAction
    {
        public bool DebugDrawNavigationPath;

        public bool UpdatePathIfTargetMoves = true;
        
        public float PathUpdateMoveDelta = 1f;

        public bool UpdatePathPeriodically = true;
        
        public float PathUpdateRate = 1f;

        public float MinUpdateRate = 1f;
        
        public bool XZMovementOnly = true;
        
        private DynamicNavigationPath Path;
        
        protected abstract Vector3 GetNavigationDestination();
        
        protected Vector3 GetMovementDirection(out bool atEndOfPath, bool forceRefresh)
        {
            if (Path == null)
            {
                // These settings are read only when the path is built, so later changes to the
                // fields do not reach an existing path.
                Path = new DynamicNavigationPath(Systems.World.Navigation, UpdatePathPeriodically, UpdatePathIfTargetMoves, true)
                {
                    UpdateOnEndMovementDelta = PathUpdateMoveDelta,
                    UpdateOnTimeDelta = PathUpdateRate,
                    MinUpdateRate = MinUpdateRate
                };
            }

            Path.Start = gameObject.transform.position;
            Path.End = GetNavigationDestination();
            
            Path.Update(Time.time, forceRefresh);

            var direction = Path.GetDirection(gameObject.transform.position, out atEndOfPath);

            // Flattening happens before the zero test, so a purely vertical direction counts as
            // end of path.
            if (XZMovementOnly)
            {
                direction = direction.xnz();
            }

            // If the next direction is zero, then the same as if at end of path
            if (MathUtils.IsZero(direction, 0.01f))
            {
                atEndOfPath = true;
            }

            // The debug path is drawn only while there is a direction to follow.
            if (!atEndOfPath)
            {
                DrawNavigationPath();
            }
            
            return direction;
        }

        protected void DrawNavigationPath()
        {
            if (!DebugDrawNavigationPath)
            {
                return;
            }
            
            if (Path?.ActivePath?.Points == null)
            {
                return;
            }
            
            using (Draw.WithColor(Color.red))
            {
                // The Count - 1 bound joins each consecutive pair of points; a single-point path
                // draws no lines.
                for (var i = 0; i < Path.ActivePath.Points.Count - 1; i++)
                {
                    Draw.Line(Path.ActivePath.Points[i], Path.ActivePath.Points[i+1]);
                }
            }
            
            using (Draw.WithColor(Color.black))
            {
                foreach (var point in Path.ActivePath.Points)
                {
                    Draw.WireSphere(point, 0.1f);
                }
            }
        }
    }
}
