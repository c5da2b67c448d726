/*
 * Slices a readable mesh with a plane and turns the crossings into a closed loop that can be
 * sampled at even spacing. Cut collects a point with a blended normal for each triangle edge the
 * plane crosses, orders the points by angle around their centroid, and links neighbours into
 * segments that store their running distance along the loop. Traverse and TraverseMirrored walk
 * those distances and interpolate on the segment that contains each one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils.MeshTools {

    // Tool to cut a plane through a mesh and encapsulate the closed loop information.
    // Each point of the loop includes the position and its normal. 
    // the loop can be divided into steps and it will return a list of points evenly spaced on the loop.
    public sealed class LoopCut 
    {
        /// <summary>
        /// Sum of all segment lengths, closing segment included; zero when the cut found no points.
        /// </summary>
        public float TotalLength { 
            get; 
            private set; 
        }

        /// <summary>
        /// Returns false and keeps earlier results for a null or CPU-unreadable mesh; otherwise it
        /// rebuilds all results and returns true, even when the plane misses the mesh.
        /// </summary>
        public bool Cut (Mesh mesh, Vector3 planeOrigin, Vector3 planeNormal, Vector3 planeTangent, int submesh = 0) {

            if (mesh == null || !mesh.isReadable)
                return false;

            Points = new List<LoopCutPoint> ();
            Loop = new List<LoopCutSegment>();

            planeNormal.Normalize();
            planeTangent.Normalize();

            var triangles = mesh.GetTriangles (submesh);
            var vertices = new List<Vector3> ();
            var normals = new List<Vector3> ();

            mesh.GetVertices (vertices);
            mesh.GetNormals (normals);

            CalculateAllIntersectionPoints (triangles, vertices, normals, planeOrigin, planeNormal);

            SortIntersectionPoints (planeNormal, planeTangent);

            PointsToLoop ();

            return true;
        }

        private void CalculateAllIntersectionPoints (int[] triangles, List<Vector3> vertices, List<Vector3> normals, Vector3 planeOrigin, Vector3 planeNormal) {

            for (int triIndex = 0; triIndex <= triangles.Length - 3; triIndex += 3) {

                var a = triangles[triIndex]; var b = triangles[triIndex + 1]; var c = triangles[triIndex + 2];

                var v0 = vertices[a]; var v1 = vertices[b]; var v2 = vertices[c];
                var n0 = normals[a]; var n1 = normals[b]; var n2 = normals[c];

                // An edge shared by two triangles is tested in each, so its crossing point is
                // added twice and, once sorted next to its copy, forms a zero-length segment.
                CalculateAndAddIntersectionPoint (v0, v1, n0, n1, planeOrigin, planeNormal);
                CalculateAndAddIntersectionPoint (v1, v2, n1, n2, planeOrigin, planeNormal);
                CalculateAndAddIntersectionPoint (v2, v0, n2, n0, planeOrigin, planeNormal);
            }
        }

        void CalculateAndAddIntersectionPoint (Vector3 p0, Vector3 p1, Vector3 n0, Vector3 n1, Vector3 planeOrigin, Vector3 planeNormal) {

            if (Intersects.LinePlane (p0, p1, planeOrigin, planeNormal, out Vector3? p, out float distance, false) == Intersects.IntersectionType.Intersects) {
                // distance is taken from p0 along the edge: an edge of length 2 crossed 0.5 in
                // gives t = 0.25 and a normal of 0.75·n0 + 0.25·n1, renormalized.
                var t = Mathf.Clamp01 (distance / Vector3.Distance (p0, p1)); // interpolate value between v0 and v1

                var n = (n0 * (1f - t) + n1 * t).normalized;

                Points.Add (new LoopCutPoint (p.Value, n));
            }
        }

        void SortIntersectionPoints (Vector3 up, Vector3 forward) {

            if (Points.Count == 0)
                return;

            // Side axis handed to MathUtils.GetAngle with forward as the frame for each point's
            // angle around the centroid.
            var tangent = Vector3.Cross(up, forward); // Side

            var center = GetCenterPoint();

            var references = new List<(int index, float angle, float sqrDist)>();

            for (int i = 0; i < Points.Count; i++) {
                var dir = (Points [i].Position - center);
                var angle = MathUtils.GetAngle (dir.normalized, forward, tangent);
                float sqrDist = Vector3.SqrMagnitude (dir);
                references.Add((i, angle, sqrDist));
            }

            // Angle first, then squared distance from the centroid, so points sharing an angle
            // come out nearer first.
            var orderedIndices = references.OrderBy (d => d.angle).ThenBy(d => d.sqrDist).Select (d => d.index).ToList();

            // Snapshot of the unsorted order, since Points is overwritten in place while its old
            // entries are still read.
            var pts = new List<LoopCutPoint> (Points);

            for (int i = 0; i < Points.Count; i++) {
                Points [i] = pts [orderedIndices[i]];
            }
        }

        Vector3 GetCenterPoint () {

            var ret = Vector3.zero;

            foreach (var pt in Points) {
                ret += pt.Position;
            }
            ret = ret / Points.Count;

            return ret;
        }

        void PointsToLoop () {
            // Reset so a repeated Cut starts from zero; each new segment takes the running total
            // as its start distance.
            TotalLength = 0f;
            if (Points.Count == 0)
                return;
            for (int i = 0; i < Points.Count - 1; i++) {
                Loop.Add (new LoopCutSegment(Points[i], Points[i + 1], TotalLength));
                TotalLength += Loop [Loop.Count - 1].Length;
            }
            // Closes the loop back to the first point. Segment lengths 1, 2 and 3 give starts 0, 1
            // and 3 and a TotalLength of 6; a single point gives one zero-length segment.
            Loop.Add (new LoopCutSegment(Points[Points.Count - 1], Points [0], TotalLength));
            TotalLength += Loop [Loop.Count - 1].Length;    
        }

        /// <summary>
        /// Samples from distance 0 in steps of stepSize over the full length; an empty list comes
        /// back when no loop exists, including before any Cut.
        /// </summary>
        public List<LoopCutPoint> Traverse (float stepSize) {
            var points = new List<LoopCutPoint> ();
            if (Points.Count == 0 || Loop.Count == 0)
                return points;

            TraverseInternal (stepSize, points, true, 1.0f);

            return points;
        }

        public List<LoopCutPoint> TraverseMirrored (float stepSize) {
            var points = new List<LoopCutPoint> ();

            if (Points.Count == 0 || Loop.Count == 0)
                return points;

            // Forward from the start up to half the length, then backward from the end down to
            // half, so the list holds the front half ascending followed by the back half from the
            // end inward.
            TraverseInternal (stepSize, points, true, 0.5f);
            TraverseInternal (stepSize, points, false, 0.5f);

            return points;
        }

        void TraverseInternal (float stepSize, List<LoopCutPoint> results, bool traversePositive, float lengthCutOff01) {

            if (traversePositive) {
                TraverseInternalPositive (stepSize, results, lengthCutOff01);
            } else {
                TraverseInternalNegative (stepSize, results, lengthCutOff01);
            }
        }

        void TraverseInternalPositive (float stepSize, List<LoopCutPoint> results, float lengthCutOff01) {

            float currentLenght = 0f;

            int segmentIndex = 0;
            // stepSize must be positive, or the length stops advancing inside a segment. With
            // TotalLength 6 and step 1.5 the candidate lengths are 0, 1.5, 3 and 4.5; 6 fails the
            // strict test.
            while (currentLenght < TotalLength * lengthCutOff01 && segmentIndex < Loop.Count) {

                if (MathUtils.Between (currentLenght, Loop[segmentIndex].DistanceToA, Loop[segmentIndex].DistanceToB)) {
                    results.Add (Loop[segmentIndex].GetInterpolatedPoint (currentLenght, false));
                    currentLenght += stepSize;
                } else {
                    segmentIndex++;
                }

            }
        }

        void TraverseInternalNegative (float stepSize, List<LoopCutPoint> results, float lengthCutOff01) {

            float currentLenght = TotalLength;

            int segmentIndex = Loop.Count - 1;
            while (currentLenght > TotalLength * lengthCutOff01 && segmentIndex > 0) {

                if (MathUtils.Between (currentLenght, Loop[segmentIndex].DistanceToA, Loop[segmentIndex].DistanceToB)) {
                    results.Add (Loop[segmentIndex].GetInterpolatedPoint (currentLenght, false));
                    currentLenght -= stepSize;
                } else {
                    segmentIndex--;
                }

            }
        }

        public List<LoopCutPoint> Points { get; private set; } = new List<LoopCutPoint>();

        public List<LoopCutSegment> Loop { get; private set; } = new List<LoopCutSegment> ();
    }

    public sealed class LoopCutPoint 
    {
        public Vector3 Position;
        public Vector3 Normal;        

        public LoopCutPoint(Vector3 p, Vector3 n) {
            Position = p;
            Normal = n;
        }
    }

    public sealed class LoopCutSegment
    { 
        public LoopCutPoint A;
        public LoopCutPoint B;

        public float Length;

        public Vector3 Line;
        public Vector3 Direction;
        public float DistanceToA;
        public float DistanceToB;

        public LoopCutSegment(LoopCutPoint a, LoopCutPoint b, float loopLength) {
            A = a;
            B = b;

            Line = (B.Position - A.Position);
            Direction = Line.normalized;
            Length = Line.magnitude;

            DistanceToA = loopLength;
            DistanceToB = loopLength + Length;
        }

        public LoopCutPoint GetInterpolatedPoint (float distance, bool isLocalSpace) {
            // For loop distances DistanceToA is subtracted first: start 3, length 3 and distance
            // 4.5 give t = 0.5; a zero-length segment returns A's position and normalized normal.
            var t = Length > 0f ? Mathf.Clamp01((isLocalSpace ? distance : distance - DistanceToA) / Length) : 0f;

            return new LoopCutPoint (Vector3.Lerp(A.Position, B.Position, t), Vector3.Lerp(A.Normal, B.Normal, t).normalized);
        }
    }
}
