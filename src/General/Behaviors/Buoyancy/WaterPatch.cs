/*
 * Samples the water surface on a square grid of one-unit cells around a moving point, so depth
 * queries use a flat-faceted copy of the waves. Each cell is split into two triangles whose corner
 * indices into a shared point array are fixed at construction. Recalculate snaps the grid to the
 * origin, refreshes each point's wave height, then refreshes each triangle's centroid and normal.
 * GetPointDepth finds the cell and triangle under a world XZ position and measures the point
 * against that triangle's plane, so depth queries mean something only after a Recalculate.
 */
using Drawing;
using Unity.Mathematics;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.Behaviors.Buoyancy
{
    // A grid of triangles representing water patch around a player, so that we can sample
    // water wave height off the wave functions themselves, instead of on collider submersion logic
    public sealed class WaterPatch
    {
        /// <summary>
        /// Always odd and at least the rounded-up requested side plus one.
        /// </summary>
        public int CellsPerDimensions { get; private set; }
        public int PointsPerDimensions { get; private set; }
        public float CellDimension { get; private set; }

        private readonly WaterPatchCell[,] GridCells;
        private readonly Vector3[] GridPoints;

        private (float X, float Z) MinPoint;
        private (float X, float Z) MaxPoint;

        public WaterPatch(float minimumPatchSide)
        {
            // Cells are one world unit wide, so the cell count is also the patch width in units.
            CellDimension = 1;
            // A side of 3.0 gives 3, which is odd and becomes 5; 2.4 rounds up to 3 and also
            // becomes 5; 4.0 is even and becomes 5.
            CellsPerDimensions = (int)Mathf.Ceil(minimumPatchSide);

            // Make sure CellsPerDimensions is odd, so that we have a center cell.
            if (CellsPerDimensions % 2 == 0)
            {
                CellsPerDimensions += 1;
            }
            else
            {
                CellsPerDimensions += 2;
            }

            // One more point than cells on each side, since neighbouring cells share their edge
            // points.
            PointsPerDimensions = CellsPerDimensions + 1;
            GridCells = new WaterPatchCell[CellsPerDimensions, CellsPerDimensions];
            GridPoints = new Vector3[PointsPerDimensions * PointsPerDimensions];

            InitializePatchTriangles();
        }
        private void InitializePatchTriangles()
        {
            for (int row = 0; row < CellsPerDimensions; row++)
            {
                for (int col = 0; col < CellsPerDimensions; col++)
                {
                    // Corners are lower left, lower right, upper left and upper right, with rows
                    // running along Z.
                    int ll = GetPointIndex(col, row);
                    int lr = GetPointIndex(col + 1, row);
                    int ul = GetPointIndex(col, row + 1);
                    int ur = GetPointIndex(col + 1, row + 1);

                    GridCells[col, row] = new WaterPatchCell(this, ll, lr, ul, ur);
                }
            }
        }

        public void Recalculate(WaterBody water, Vector3 origin)
        {
            if (water == null)
            {
                return;
            }

            // Re-align the patch to the origin.
            RealignPatch(water, origin);
        }

        private void RealignPatch(WaterBody water, Vector3 origin)
        {
            // Integer half of the point count, which places the origin near the middle: 5 cells
            // give 6 points and a midPoints of 3.
            int midPoints = PointsPerDimensions / 2;

            // Re-compute our XZ point boundary.
            MinPoint.X = (int)origin.x - midPoints;
            MinPoint.Z = (int)origin.z - midPoints;

            MaxPoint.X = MinPoint.X + (CellsPerDimensions * CellDimension);
            MaxPoint.Z = MinPoint.Z + (CellsPerDimensions * CellDimension);

			for (int row = 0; row < PointsPerDimensions; row++)
			{
				for (int col = 0; col < PointsPerDimensions; col++)
				{
                    // Snap to nearest point grid location.
					float x = MinPoint.X + (col * CellDimension);
					float z = MinPoint.Z + (row * CellDimension);

                    // Recalc point buoyancies.
                    float y = water.GetWaveHeightWS(x, z);
                    // Set changes the array element in place, since an array element of a struct
                    // type is a variable.
                    GridPoints[GetPointIndex(col, row)].Set(x, y, z);
				}
			}

            // Precalculate triangles from new point buoyancies.
            for (int row = 0; row < CellsPerDimensions; row++)
            {
                for (int col = 0; col < CellsPerDimensions; col++)
                {
                    // Must run after every point is updated, since each triangle reads three
                    // shared corners.
                    GridCells[col, row].Recalculate();
                }
            }
        }

        private int GetPointIndex(int x, int z)
        {
            // Row-major flat index: in a grid 6 points wide, column 2 of row 1 is 8.
            return x + (z * PointsPerDimensions);
        }

        private WaterPatchTriangle GetTriangle(float x, float z)
        {
            WaterPatchCell cell = GetCell(x, z);
            return cell.GetTriangle(x, z);
        }

        private WaterPatchCell GetCell(float x, float z)
        {
            int col;
            // Positions outside the patch clamp to the edge cells, so lookups stay in range and
            // use an edge triangle's plane extended.
            if (x < MinPoint.X)
            {
                col = 0;
            }
            else if (x >= MaxPoint.X)
            {
                col = CellsPerDimensions - 1;
            }
            else
            {
                // Inside the patch the column is the whole-cell offset: x 9.4 with MinPoint.X 7
                // gives column 2.
                col = (int)((x - MinPoint.X) / CellDimension);
            }

            int row;
			if (z < MinPoint.Z)
			{
				row = 0;
			}
			else if (z >= MaxPoint.Z)
			{
				row = CellsPerDimensions - 1;
			}
			else
			{
				row = (int)((z - MinPoint.Z) / CellDimension);
			}

			return GridCells[col, row];
		}

        /// <summary>
        /// The point's Y minus the Y of its projection onto the chosen triangle's plane. On a flat
        /// triangle at height 1.5, a point at y 1 gives -0.5, so negative means below the surface.
        /// </summary>
        public float GetPointDepth(Vector3 pointWS)
        {
            float projectedY = GetTriangle(pointWS.x, pointWS.z).GetProjectedY(pointWS);
            return pointWS.y - projectedY;
        }

        /// <summary>
        /// Draws both triangles of each cell as wireframes, then a short ray along each triangle's
        /// normal from its centroid.
        /// </summary>
        public void DebugDrawPatch(Color gridColor, Color normalColor)
        {
            using(Draw.WithColor(gridColor))
            {
                WaterPatchCell[,] cells = GridCells;
                int num_rows = cells.GetUpperBound(0);
                int num_cols = cells.GetUpperBound(1);

                for (int row = cells.GetLowerBound(0); row <= num_rows; row++)
                    for (int col = cells.GetLowerBound(1); col <= num_cols; col++)
                    {
                        WaterPatchCell cell = cells[row, col];
                        Draw.WireTriangle(GridPoints[cell.Triangle0.Point0], GridPoints[cell.Triangle0.Point1], GridPoints[cell.Triangle0.Point2]);
                        Draw.WireTriangle(GridPoints[cell.Triangle1.Point0], GridPoints[cell.Triangle1.Point1], GridPoints[cell.Triangle1.Point2]);
                    }
            }

            using (Draw.WithColor(normalColor))
            {
                WaterPatchCell[,] cells = GridCells;
                int num_rows = cells.GetUpperBound(0);
                int num_cols = cells.GetUpperBound(1);

                for (int row = cells.GetLowerBound(0); row <= num_rows; row++)
                    for (int col = cells.GetLowerBound(1); col <= num_cols; col++)
                    {
                        WaterPatchCell cell = cells[row, col];
                        Draw.Ray(new Ray(cell.Triangle0.Centroid, cell.Triangle0.Normal), 0.2f);
                        Draw.Ray(new Ray(cell.Triangle1.Centroid, cell.Triangle1.Normal), 0.2f);
                    }
            }
        }

        /// <summary>
        /// A unit square split along its lower-left to upper-right diagonal into two triangles that
        /// index the parent's shared points.
        /// </summary>
        private sealed class WaterPatchCell
        {
            public WaterPatchTriangle Triangle0;
            public WaterPatchTriangle Triangle1;

            private WaterPatch Parent;

            public WaterPatchCell(WaterPatch parent, int ll, int lr, int ul, int ur)
            {
                Parent = parent;
                // Triangle0 holds the lower-right corner and Triangle1 the upper-left. Both list
                // their corners in the same turning order, so their normals face the same side.
                Triangle0 = new WaterPatchTriangle(ll, lr, ur);
                Triangle1 = new WaterPatchTriangle(ll, ur, ul);
            }

            public void Recalculate()
            {
                Triangle0.Recalculate(Parent);
                Triangle1.Recalculate(Parent);
            }

            /// <summary>
            /// Compares squared XZ distance to each triangle's corner off the diagonal, lower right
            /// for Triangle0 and upper left for Triangle1. The nearer one lies on the point's side
            /// of the diagonal, so (0.8, 0.2) within the cell picks Triangle0, and ties go to
            /// Triangle1.
            /// </summary>
            public WaterPatchTriangle GetTriangle(float x, float z)
            {
                float sqrMag0 = MathUtils.DistanceSq(x, z, Parent.GridPoints[Triangle0.Point1].x, Parent.GridPoints[Triangle0.Point1].z);
                float sqrMag1 = MathUtils.DistanceSq(x, z, Parent.GridPoints[Triangle1.Point2].x, Parent.GridPoints[Triangle1.Point2].z);

                return sqrMag0 < sqrMag1 ? Triangle0 : Triangle1;
            }  
        }

        private sealed class WaterPatchTriangle
        {
            public int Point0;
            public int Point1;
            public int Point2;

            public Vector3 Centroid;
            public Vector3 Normal;

            public WaterPatchTriangle(int p0, int p1, int p2)
            {
                Point0 = p0;
                Point1 = p1;
                Point2 = p2;
            }

            public void Recalculate(WaterPatch parent)
            {
                // Cached on each recalculation; GetProjectedY uses them as the plane's point and
                // normal.
                Centroid = MathUtils.TriangleCentroid(parent.GridPoints[Point0], parent.GridPoints[Point1], parent.GridPoints[Point2]);
                Normal = MathUtils.TriangleNormalCCW(parent.GridPoints[Point0], parent.GridPoints[Point1], parent.GridPoints[Point2]);
            }

            public float GetProjectedY(Vector3 point)
            {
                // Projects the point onto the triangle's plane and returns the height of that
                // projection.
                return MathUtils.PointOnPlane(point, Centroid, Normal).y;
            }
        }
    }
}
