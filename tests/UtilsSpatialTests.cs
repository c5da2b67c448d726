/*
 * Tests spatial structures against direct computation: AtomicSpatialGrid filing guids by position
 * into fixed cells, and SpatialGrid2D radius queries against a brute-force scan. It also checks a
 * seeded Poisson sampler's spacing, bounds and repeatability, and DelaunayTriangulator's edges
 * against every triangle whose circumcircle holds no other point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Utils;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The spatial helpers: the scene trackers' grid, the river network's point grid, Poisson
    /// sampling and Delaunay triangulation.
    /// </summary>
    public sealed class UtilsSpatialTests : EngineTest
    {
        [Fact]
        public void AtomicSpatialGridFollowsAnEntityAcrossCellsAndAnswersOverlaps()
        {
            // A 1024 world of 8 segments per side, as the scene trackers make it: cells of 128.
            var grid = new AtomicSpatialGrid(1024, 8);
            Guid walker = Guid.NewGuid(), sitter = Guid.NewGuid(), far = Guid.NewGuid();
            grid.Track(walker, 10f, 10f);
            grid.Track(sitter, 300f, 10f);
            grid.Track(far, 1000f, 1000f);

            // Coordinates are clamped into the grid: -5 lands in column 0 and 5000 in row 7. 127.9
            // stays in cell 0, while 128 begins cell 1.
            Assert.Equal((0, 0), grid.GetCellIndex(-5f, 127.9f));
            Assert.Equal((1, 7), grid.GetCellIndex(128f, 5000f));
            Assert.Equal((7, 7), grid.GetCellIndex(1023.9f, 1024f));

            // As EntitySyncMonitor moves it: the cell it had, then the cell Update hands back.
            (int gridX, int gridZ) = grid.GetCellIndex(10f, 10f);
            (bool moved, int newX, int newZ) = grid.Update(walker, gridX, gridZ, 260f, 10f);
            // Update takes the cell the guid was filed in. 260 / 128 = 2.03 puts the walker in
            // column 2, beside the sitter at 300.
            Assert.True(moved);
            Assert.Equal((2, 0), (newX, newZ));
            Assert.Empty(grid.GetAllInCell(0, 0));
            Assert.Equal(new[] { sitter, walker }.OrderBy(g => g), grid.GetAllInCell(2, 0).OrderBy(g => g));
            (moved, newX, newZ) = grid.Update(walker, newX, newZ, 280f, 20f);
            // A move within cell (2, 0) reports false and hands back the same cell.
            Assert.False(moved);
            Assert.Equal((2, 0), (newX, newZ));

            Assert.Equal(new[] { (walker, 280f, 20f), (sitter, 300f, 10f) }.OrderBy(e => e.Item1),
                grid.OverlapBox(250f, 0f, 60f, 20f).OrderBy(e => e.id));
            // The sitter at (300, 10) is about 14.1 from (310, 0), within 20, while the walker at
            // (280, 20) is about 36 away.
            Assert.Equal(new[] { (sitter, 300f, 10f) }, grid.OverlapCircle(310f, 0f, 20f));
            Assert.Equal(new[] { (far, 1000f, 1000f) }, grid.OverlapCircle(1010f, 1010f, 20f));
            Assert.Empty(grid.OverlapBox(500f, 500f, 100f, 100f));

            grid.Untrack(sitter, 300f, 10f);
            Assert.Equal(new[] { walker }, grid.GetAllInCell(2, 0));
            // Column 8 is past the grid's eight columns, and the query returns empty rather than
            // throwing.
            Assert.Empty(grid.GetAllInCell(8, 0));

            // Moving from a cell the guid is not in is logged and still tracks it in the new one.
            grid.Update(sitter, 0, 0, 700f, 700f);
            // The sitter was untracked, so removing it from (0, 0) fails. 700 / 128 = 5.47 still
            // files it in (5, 5).
            Assert.Contains(Log.Messages, m => m.StartsWith($"Error: Failed to remove entity '{sitter}' from previous spatial cell (0, 0)"));
            Assert.Equal(new[] { sitter }, grid.GetAllInCell(5, 5));
        }

        [Fact]
        public void SpatialGrid2DFindsExactlyTheItemsWithinTheRadius()
        {
            var random = new System.Random(5);
            var grid = new SpatialGrid2D<int>(256, 16);
            var points = new List<Vector2>();
            for (int i = 0; i < 400; i++)
            {
                // Some lie beyond the area, which files them in the edge cells.
                var point = new Vector2((float)random.NextDouble() * 300f - 20f, (float)random.NextDouble() * 300f - 20f);
                points.Add(point);
                grid.Add(i, point.x, point.y);
            }

            for (int q = 0; q < 60; q++)
            {
                float x = (float)random.NextDouble() * 280f - 10f, z = (float)random.NextDouble() * 280f - 10f;
                float radius = (float)random.NextDouble() * 40f;
                // The scan counts points exactly at the radius as inside and yields indices in
                // ascending order, matching the sorted grid results.
                IEnumerable<int> expected = Enumerable.Range(0, points.Count).Where(i => MathUtils.DistanceSq(x, z, points[i].x, points[i].y) <= radius * radius);
                Assert.Equal(expected, grid.GetIntersections(x, z, radius).OrderBy(i => i));
            }
        }

        [Fact]
        public void PoissonSamplesKeepTheMinimumDistanceInsideTheOffsetArea()
        {
            // As WGSpawnEntitiesModule samples a zone: minimum and maximum spacing, zone offsets.
            var sampler = new UniformPoissonSampler2D(new System.Random(9), 4f, 8f, 100f, 60f, 1000f, -200f);
            // The area is 100 x 60, shifted by (1000, -200), so samples must fall within
            // 1000..1100 by -200..-140.
            Assert.True(sampler.Generate());
            List<Vector2> samples = sampler.SamplesList;

            Assert.True(samples.Count > 100, $"{samples.Count} samples");
            Assert.All(samples, s =>
            {
                Assert.InRange(s.x, 1000f, 1100f);
                Assert.InRange(s.y, -200f, -140f);
            });
            for (int i = 0; i < samples.Count; i++)
            {
                for (int j = i + 1; j < samples.Count; j++)
                {
                    Assert.True(Vector2.Distance(samples[i], samples[j]) > 4f, $"{samples[i]} and {samples[j]}");
                }
            }

            var again = new UniformPoissonSampler2D(new System.Random(9), 4f, 8f, 100f, 60f, 1000f, -200f);
            again.Generate();
            // The same seed must give the same samples in the same order.
            Assert.Equal(samples, again.SamplesList);
        }

        [Fact]
        public void DelaunayEdgesOfTheRiverSamplesAreExactlyThoseOfEmptyCircumcircles()
        {
            // RiverNetwork triangulates its Poisson samples and links nodes by the edge indices.
            var sampler = new UniformPoissonSampler2D(new System.Random(4), 6f, 64f, 64f);
            sampler.Generate();
            List<Vector2> points = sampler.SamplesList;
            var triangulator = new DelaunayTriangulator();
            triangulator.Triangulate(points);
            var edges = triangulator.GetAllEdges().Select(e => (e.A, e.B)).ToList();

            var expected = new HashSet<(int, int)>();
            int n = points.Count;
            // Every triple is tried and every point is checked against it, so the cost grows with
            // the fourth power of the point count. A 64 x 64 area at spacing 6 keeps that count
            // small.
            for (int a = 0; a < n; a++)
            {
                for (int b = a + 1; b < n; b++)
                {
                    for (int c = b + 1; c < n; c++)
                    {
                        if (HasEmptyCircumcircle(points, a, b, c))
                        {
                            // Pairs are stored smaller index first, so the final comparison also
                            // requires the triangulator to report A below B.
                            expected.UnionWith(new[] { (a, b), (a, c), (b, c) });
                        }
                    }
                }
            }

            Assert.True(n > 40, $"{n} points");
            // No edge may be listed twice, although neighbouring triangles share edges.
            Assert.Equal(edges.Count, edges.Distinct().Count());
            Assert.Equal(expected.OrderBy(e => e), edges.OrderBy(e => e));
        }

        private static bool HasEmptyCircumcircle(List<Vector2> points, int a, int b, int c)
        {
            double ax = points[a].x, ay = points[a].y, bx = points[b].x, by = points[b].y, cx = points[c].x, cy = points[c].y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            // Collinear points give d near 0 and have no circumcircle, so such a triple adds no
            // edges.
            if (Math.Abs(d) < 1e-9)
            {
                return false;
            }

            double ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
            double uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
            double radiusSq = (ax - ux) * (ax - ux) + (ay - uy) * (ay - uy);
            for (int i = 0; i < points.Count; i++)
            {
                // Only points inside by more than the 1e-6 margin reject the triangle, so a fourth
                // point on the circle leaves it accepted.
                if (i != a && i != b && i != c && (points[i].x - ux) * (points[i].x - ux) + (points[i].y - uy) * (points[i].y - uy) < radiusSq - 1e-6)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
