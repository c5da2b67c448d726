using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Delaunay triangulation of 2D points by incremental insertion (Bowyer-Watson): each point
    /// removes the triangles whose circumcircle holds it and fans new triangles from it to the
    /// hole's border. Points are inserted in a snaking grid order so that locating each one is a
    /// short walk from the last. Edges name points by their index in the list given to
    /// Triangulate. A point equal to an earlier one is skipped and gets no edges.
    /// </summary>
    public sealed class DelaunayTriangulator
    {
        /// <summary>
        /// An edge between the points at indices A and B, A below B.
        /// </summary>
        public struct DelaunayEdge
        {
            public int A;
            public int B;

            public DelaunayEdge(int a, int b)
            {
                A = Math.Min(a, b);
                B = Math.Max(a, b);
            }
        }

        private const int NoTriangle = -1;

        // Per-point coordinates; the last three are the corners of the enclosing super triangle.
        private double[] PointX;
        private double[] PointY;
        private int PointCount;

        // Per-triangle corners, counterclockwise, and the neighbour across the edge opposite each
        // corner. Dead triangles stay in the lists.
        private readonly List<int> Corners = new List<int>();
        private readonly List<int> Neighbours = new List<int>();
        private readonly List<bool> Alive = new List<bool>();

        public void Triangulate(List<Vector2> points)
        {
            Corners.Clear();
            Neighbours.Clear();
            Alive.Clear();

            PointCount = points?.Count ?? 0;
            PointX = new double[PointCount + 3];
            PointY = new double[PointCount + 3];

            if (PointCount == 0)
            {
                return;
            }

            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;

            for (int i = 0; i < PointCount; i++)
            {
                PointX[i] = points[i].x;
                PointY[i] = points[i].y;
                minX = Math.Min(minX, PointX[i]);
                minY = Math.Min(minY, PointY[i]);
                maxX = Math.Max(maxX, PointX[i]);
                maxY = Math.Max(maxY, PointY[i]);
            }

            // A triangle far larger than the points' extent, so every point starts inside it.
            double size = Math.Max(Math.Max(maxX - minX, maxY - minY), 1.0) * 100.0;
            double centerX = (minX + maxX) * 0.5;
            double centerY = (minY + maxY) * 0.5;
            int super0 = PointCount, super1 = PointCount + 1, super2 = PointCount + 2;
            PointX[super0] = centerX - size; PointY[super0] = centerY - size;
            PointX[super1] = centerX + size; PointY[super1] = centerY - size;
            PointX[super2] = centerX; PointY[super2] = centerY + size;
            AddTriangle(super0, super1, super2, NoTriangle, NoTriangle, NoTriangle);

            int last = 0;
            foreach (int point in GetInsertionOrder(minX, minY, maxX, maxY))
            {
                last = Insert(point, last);
            }
        }

        /// <summary>
        /// Every edge of the triangulation once, leaving out those to the super triangle.
        /// </summary>
        public List<DelaunayEdge> GetAllEdges()
        {
            List<DelaunayEdge> edges = new List<DelaunayEdge>();
            HashSet<long> seen = new HashSet<long>();

            for (int t = 0; t < Alive.Count; t++)
            {
                if (!Alive[t])
                {
                    continue;
                }

                for (int e = 0; e < 3; e++)
                {
                    int a = Corners[t * 3 + (e + 1) % 3];
                    int b = Corners[t * 3 + (e + 2) % 3];

                    if (a >= PointCount || b >= PointCount)
                    {
                        continue;
                    }

                    DelaunayEdge edge = new DelaunayEdge(a, b);

                    if (seen.Add(((long)edge.A << 32) | (uint)edge.B))
                    {
                        edges.Add(edge);
                    }
                }
            }

            return edges;
        }

        /// <summary>
        /// Inserts a point, starting the search for its triangle at start; returns a triangle next
        /// to it for the next search.
        /// </summary>
        private int Insert(int point, int start)
        {
            int container = Locate(point, start);

            if (container == NoTriangle)
            {
                return start;
            }

            // A point that coincides with a corner would leave a degenerate hole.
            for (int c = 0; c < 3; c++)
            {
                int corner = Corners[container * 3 + c];
                if (PointX[corner] == PointX[point] && PointY[corner] == PointY[point])
                {
                    return container;
                }
            }

            // The hole: every triangle reachable from the container whose circumcircle holds the
            // point.
            List<int> bad = new List<int> { container };
            HashSet<int> badSet = new HashSet<int> { container };

            for (int i = 0; i < bad.Count; i++)
            {
                int t = bad[i];

                for (int e = 0; e < 3; e++)
                {
                    int neighbour = Neighbours[t * 3 + e];

                    if (neighbour != NoTriangle && !badSet.Contains(neighbour) && InCircumcircle(neighbour, point))
                    {
                        badSet.Add(neighbour);
                        bad.Add(neighbour);
                    }
                }
            }

            // The hole's border, as edges (a, b) counterclockwise with the triangle outside each.
            List<(int A, int B, int Outside)> border = new List<(int, int, int)>();

            foreach (int t in bad)
            {
                for (int e = 0; e < 3; e++)
                {
                    int neighbour = Neighbours[t * 3 + e];

                    if (neighbour == NoTriangle || !badSet.Contains(neighbour))
                    {
                        border.Add((Corners[t * 3 + (e + 1) % 3], Corners[t * 3 + (e + 2) % 3], neighbour));
                    }
                }

                Alive[t] = false;
            }

            // Fan new triangles (a, b, point). In each, the edge (a, b) is opposite the point
            // (slot 2); the edge (b, point) is opposite a (slot 0), the edge (point, a) opposite b
            // (slot 1).
            Dictionary<int, int> startingAt = new Dictionary<int, int>(border.Count);
            Dictionary<int, int> endingAt = new Dictionary<int, int>(border.Count);
            int newest = NoTriangle;

            foreach ((int a, int b, int outside) in border)
            {
                int t = AddTriangle(a, b, point, NoTriangle, NoTriangle, outside);
                startingAt[a] = t;
                endingAt[b] = t;
                newest = t;

                if (outside != NoTriangle)
                {
                    for (int e = 0; e < 3; e++)
                    {
                        int oa = Corners[outside * 3 + (e + 1) % 3];
                        int ob = Corners[outside * 3 + (e + 2) % 3];

                        if (oa == b && ob == a)
                        {
                            Neighbours[outside * 3 + e] = t;
                            break;
                        }
                    }
                }
            }

            // Neighbouring fan triangles share the edge from the point to a border corner.
            foreach ((int a, int b, int _) in border)
            {
                int t = startingAt[a];

                if (startingAt.TryGetValue(b, out int next))
                {
                    Neighbours[t * 3 + 0] = next;
                }

                if (endingAt.TryGetValue(a, out int previous))
                {
                    Neighbours[t * 3 + 1] = previous;
                }
            }

            return newest;
        }

        /// <summary>
        /// Walks from start towards the point, crossing the edge the point lies beyond, until the
        /// point is inside. Falls back to trying every triangle if the walk runs too long.
        /// </summary>
        private int Locate(int point, int start)
        {
            int t = start < Alive.Count && Alive[start] ? start : FirstAlive();
            int limit = Alive.Count + 16;

            for (int steps = 0; steps < limit && t != NoTriangle; steps++)
            {
                int next = NoTriangle;

                for (int e = 0; e < 3; e++)
                {
                    int a = Corners[t * 3 + (e + 1) % 3];
                    int b = Corners[t * 3 + (e + 2) % 3];

                    if (Orientation(a, b, point) < 0)
                    {
                        next = Neighbours[t * 3 + e];
                        break;
                    }
                }

                if (next == NoTriangle)
                {
                    return t;
                }

                t = next;
            }

            for (int i = 0; i < Alive.Count; i++)
            {
                if (Alive[i] && Contains(i, point))
                {
                    return i;
                }
            }

            return NoTriangle;
        }

        private int FirstAlive()
        {
            for (int i = Alive.Count - 1; i >= 0; i--)
            {
                if (Alive[i])
                {
                    return i;
                }
            }

            return NoTriangle;
        }

        private bool Contains(int t, int point)
        {
            for (int e = 0; e < 3; e++)
            {
                if (Orientation(Corners[t * 3 + (e + 1) % 3], Corners[t * 3 + (e + 2) % 3], point) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Corners must come counterclockwise: the super triangle is laid out so, and a fan
        /// triangle (a, b, point) is, since the point lies left of every border edge a to b.
        /// </summary>
        private int AddTriangle(int a, int b, int c, int oppositeA, int oppositeB, int oppositeC)
        {
            Corners.Add(a);
            Corners.Add(b);
            Corners.Add(c);
            Neighbours.Add(oppositeA);
            Neighbours.Add(oppositeB);
            Neighbours.Add(oppositeC);
            Alive.Add(true);
            return Alive.Count - 1;
        }

        /// <summary>
        /// Positive when a, b, c turn counterclockwise, negative when clockwise, 0 when in line.
        /// </summary>
        private double Orientation(int a, int b, int c)
        {
            return (PointX[b] - PointX[a]) * (PointY[c] - PointY[a]) - (PointY[b] - PointY[a]) * (PointX[c] - PointX[a]);
        }

        /// <summary>
        /// True when the point lies strictly inside the circumcircle of the (counterclockwise)
        /// triangle.
        /// </summary>
        private bool InCircumcircle(int t, int point)
        {
            double px = PointX[point];
            double py = PointY[point];
            double ax = PointX[Corners[t * 3]] - px, ay = PointY[Corners[t * 3]] - py;
            double bx = PointX[Corners[t * 3 + 1]] - px, by = PointY[Corners[t * 3 + 1]] - py;
            double cx = PointX[Corners[t * 3 + 2]] - px, cy = PointY[Corners[t * 3 + 2]] - py;

            double determinant =
                (ax * ax + ay * ay) * (bx * cy - cx * by) -
                (bx * bx + by * by) * (ax * cy - cx * ay) +
                (cx * cx + cy * cy) * (ax * by - bx * ay);

            return determinant > 0;
        }

        /// <summary>
        /// The point indices by rows of a grid about one point per cell, alternating direction
        /// per row.
        /// </summary>
        private List<int> GetInsertionOrder(double minX, double minY, double maxX, double maxY)
        {
            int cells = Math.Max(1, (int)Math.Sqrt(PointCount));
            double width = Math.Max(maxX - minX, 1e-9);
            double height = Math.Max(maxY - minY, 1e-9);
            int[] keys = new int[PointCount];
            int[] order = new int[PointCount];

            for (int i = 0; i < PointCount; i++)
            {
                int row = Math.Min(cells - 1, (int)((PointY[i] - minY) / height * cells));
                int column = Math.Min(cells - 1, (int)((PointX[i] - minX) / width * cells));

                if (row % 2 == 1)
                {
                    column = cells - 1 - column;
                }

                keys[i] = row * cells + column;
                order[i] = i;
            }

            Array.Sort(keys, order);
            return new List<int>(order);
        }
    }
}
