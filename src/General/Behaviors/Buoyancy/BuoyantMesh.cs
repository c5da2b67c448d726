/*
 * Keeps a mesh's triangles for buoyancy and, each step, sorts them into underwater and above-water
 * lists against a water surface. The constructor builds one permanent triangle per mesh triangle
 * in local space and records each triangle's normalized position along local z and the mesh's
 * total area. Recalculate moves every permanent triangle to world space and samples each vertex
 * depth from the WaterPatch. It then files each triangle whole or cuts it at the waterline into
 * three new child pieces, recording submerged area and one waterline segment per cut. It ends by
 * measuring the z extent of the submerged part, which the force calculator reads together with the
 * triangle lists.
 */
using System.Collections.Generic;
using Drawing;
using UnityEngine;
using Draw = Drawing.Draw;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors.Buoyancy {
	public sealed class BuoyantMesh {
		public BuoyantTriangle[] PermanentTriangles { get; private set; }
		public List<BuoyantTriangle> AboveWaterTriangles { get; private set; }
		public List<BuoyantTriangle> UnderWaterTriangles { get; private set; }
		/// <summary>
		/// Holds one pair of points per cut triangle, and each pair is a segment of the waterline;
		/// DebugDrawWaterLine relies on this pairing.
		/// </summary>
		public List<Vector3> WaterLine;
		public float TotalLength{ get; private set; }
		public float UnderwaterLength { get; private set; }
		public float TotalSurfaceArea { get; private set; }
		public float OneOverTotalSurfaceArea { get; private set; }
		/// <summary>
		/// Rolled into the previous value at the start of each Recalculate, then rebuilt from the
		/// fully and partly submerged triangles.
		/// </summary>
		public float TotalSubmergedAreaCurr { get; private set; }
		public float TotalSubmergedAreaPrev { get; private set; }
		public float SubmergedPercentage { get; private set; }

		/// <summary>
		/// World position of the transform, used as the reference point for the normals and lever
		/// arms of the waterline pieces.
		/// </summary>
		private Vector3 CurrentObjectCenter;

		public BuoyantMesh(Mesh source) {
			InitializeTriangles(source);
		}

		private void InitializeTriangles(Mesh source) {
			// Every three indices form one triangle.
			PermanentTriangles = new BuoyantTriangle[source.triangles.Length / 3];
			AboveWaterTriangles = new List<BuoyantTriangle>(PermanentTriangles.Length);
			UnderWaterTriangles = new List<BuoyantTriangle>(PermanentTriangles.Length);
			WaterLine = new List<Vector3>(32);

			float minZ = source.bounds.min.z;
			float maxZ = source.bounds.max.z;
			// Length along local z; DistanceAlong and UnderwaterLength are both measured against
			// it.
			this.TotalLength = maxZ - minZ;

			for (int i = 0; i < this.PermanentTriangles.Length; i++) {
				Vector3 p0 = source.vertices[source.triangles[i * 3]];
				Vector3 p1 = source.vertices[source.triangles[i * 3 + 1]];
				Vector3 p2 = source.vertices[source.triangles[i * 3 + 2]];

				Vector3 centroid = MathUtils.TriangleCentroid(p0, p1, p2);
				// 1 at the minimum-z end and 0 at the maximum-z end: with z from -2 to 2, a
				// centroid at z 1 gives 1 - 3/4 = 0.25.
				float distanceAlong = 1f - (centroid.z - minZ) / this.TotalLength;

				// Permanent triangles have no parent, so they keep local points and get world
				// points later in Update; the zero center is not used on this path.
				PermanentTriangles[i] = new BuoyantTriangle(p0, p1, p2, Vector3.zero) {
					DistanceAlong = distanceAlong
				};

				TotalSurfaceArea += PermanentTriangles[i].Area;
				// Recomputed on every pass; after the loop it holds the reciprocal of the full
				// sum.
				this.OneOverTotalSurfaceArea = 1f / TotalSurfaceArea;
			}
		}

		public void Recalculate(WaterPatch patch, Transform transform) {
			AboveWaterTriangles.Clear();
			UnderWaterTriangles.Clear();
			WaterLine.Clear();
			// Update on each triangle also rolls its SubmergedAreaCurr into Prev and clears its
			// waterline flags. It must therefore come before classification adds this step's
			// submerged area.
			TransformVerticesToWorldSpace(transform);
			// Set before the triangle loop because the split pieces read it in their constructors.
			this.CurrentObjectCenter = transform.position;

			TotalSubmergedAreaPrev = TotalSubmergedAreaCurr;
			TotalSubmergedAreaCurr = 0f;

			for (int i = 0; i < PermanentTriangles.Length; i++) {
				RecalculatePermanentTriangle(i, patch);
			}

			RecalculateUnderwaterLength(transform);
		}

		private void TransformVerticesToWorldSpace(Transform transform) {
			foreach (BuoyantTriangle permanentTriangle in PermanentTriangles) {
				permanentTriangle.Update(transform);
			}
		}

		private void RecalculatePermanentTriangle(int triangleIndex, WaterPatch patch) {
			BuoyantTriangle permanent = PermanentTriangles[triangleIndex];
			// As the tests below read it, depth is zero or negative at or below the surface and
			// positive above it.
			float depth0 = patch.GetPointDepth(permanent.PointWorld0);
			float depth1 = patch.GetPointDepth(permanent.PointWorld1);
			float depth2 = patch.GetPointDepth(permanent.PointWorld2);

			//0 is included - users must input absolute zero and not some small epsilon
			bool underwater0 = depth0 <= 0f;
			bool underwater1 = depth1 <= 0f;
			bool underwater2 = depth2 <= 0f;

			// All three vertices are at or below zero, so the whole triangle and its full area
			// count as submerged.
			if (underwater0 && underwater1 && underwater2) {
				//Triangle is fully submerged
				permanent.SetDepths(depth0, depth1, depth2);

				permanent.SubmergedAreaCurr = permanent.Area;
				this.TotalSubmergedAreaCurr += permanent.Area;
				
				UnderWaterTriangles.Add(permanent);
				return;
			}

			if (!underwater0 && !underwater1 && !underwater2) {
				//Triangle is fully above water
				permanent.SetDepths(depth0, depth1, depth2);
				AboveWaterTriangles.Add(permanent);
				return;
			}

			//Triangle intersects water line and must be split into three
			SplitPermanentTriangle(permanent, underwater0, depth0, underwater1, depth1, underwater2, depth2);
		}

		private void SplitPermanentTriangle(BuoyantTriangle permanentTriangle, bool isUnderwaterP0, float depthP0, bool isUnderwaterP1, float depthP1, bool isUnderwaterP2, float depthP2) {
			// Only counts of 1 or 2 reach here, since 0 and 3 return earlier.
			int underwaterCount = (isUnderwaterP0 ? 1 : 0) + (isUnderwaterP1 ? 1 : 0) + (isUnderwaterP2 ? 1 : 0);

			if (underwaterCount == 1) {
				SplitPermanentTriangle1Submerged(permanentTriangle, depthP0, depthP1, depthP2);
			} else {
				SplitPermanentTriangle2Submerged(permanentTriangle, depthP0, depthP1, depthP2);
			}
		}

		private void SplitPermanentTriangle1Submerged(BuoyantTriangle permanentTriangle, float depthP0, float depthP1, float depthP2) {
			GetHMLPoints(
				in permanentTriangle.PointWorld0,
				in permanentTriangle.PointWorld1,
				in permanentTriangle.PointWorld2,
				depthP0,
				depthP1,
				depthP2,
				out Vector3 high,
				out float highDepth,
				out Vector3 medium,
				out float mediumDepth,
				out Vector3 low,
				out float lowDepth
			);

			// Exactly one vertex is submerged, so low is that vertex and medium and high have
			// positive depth, which keeps both denominators positive. Each percent is where depth,
			// interpolated linearly from low, reaches zero: lowDepth -1 and mediumDepth 3 put
			// hlPoint a quarter of the way from low to medium.
			float hlPercent = -lowDepth / (mediumDepth - lowDepth);
			float hmPercent = -lowDepth / (highDepth - lowDepth);
			Vector3 hlVector = medium - low;
			Vector3 hmVector = high - low;
			Vector3 hlPoint = low + hlVector * hlPercent;
			Vector3 hmPoint = low + hmVector * hmPercent;

			// The two above-water pieces cover the quad high, medium, hlPoint, hmPoint, and the
			// low piece is the submerged tip. Winding does not matter, because each piece turns
			// its normal away from the center when it is built.
			var highTriangle = new BuoyantTriangle(high, hmPoint, medium, this.CurrentObjectCenter, permanentTriangle);
			var mediumTriangle = new BuoyantTriangle(hmPoint, hlPoint, medium, this.CurrentObjectCenter, permanentTriangle);
			var lowTriangle = new BuoyantTriangle(low, hlPoint, hmPoint, this.CurrentObjectCenter, permanentTriangle);

			highTriangle.DistanceAlong = permanentTriangle.DistanceAlong;
			mediumTriangle.DistanceAlong = permanentTriangle.DistanceAlong;
			lowTriangle.DistanceAlong = permanentTriangle.DistanceAlong;

			// The cut points lie on the surface, so their depths are 0; the order matches each
			// piece's vertex order.
			highTriangle.SetDepths(highDepth, 0f, mediumDepth);
			mediumTriangle.SetDepths(0f, 0f, mediumDepth);
			lowTriangle.SetDepths(lowDepth, 0f, 0f);

			AboveWaterTriangles.Add(highTriangle);
			AboveWaterTriangles.Add(mediumTriangle);
			UnderWaterTriangles.Add(lowTriangle);

			// Submerged area is added to the permanent triangle rather than the pieces, because
			// the pieces are rebuilt every step while the permanent triangle carries its area
			// across steps.
			permanentTriangle.SubmergedAreaCurr += lowTriangle.Area;
			this.TotalSubmergedAreaCurr += lowTriangle.Area;
			// Added as a pair so DebugDrawWaterLine draws them as one segment.
			this.WaterLine.Add(hlPoint);
			this.WaterLine.Add(hmPoint);

			// These flags mark which vertex slots of each piece hold a cut point.
			mediumTriangle.IsPoint1OnWaterLine = true;
			lowTriangle.IsPoint1OnWaterLine = true;
			highTriangle.IsPoint1OnWaterLine = true;

			mediumTriangle.IsPoint0OnWaterLine = true;
			lowTriangle.IsPoint2OnWaterLine = true;
		}

		private void SplitPermanentTriangle2Submerged(BuoyantTriangle permanentTriangle, float depthP0, float depthP1, float depthP2) {
			GetHMLPoints(
				in permanentTriangle.PointWorld0,
				in permanentTriangle.PointWorld1,
				in permanentTriangle.PointWorld2,
				depthP0,
				depthP1,
				depthP2,
				out Vector3 high,
				out float highDepth,
				out Vector3 medium,
				out float mediumDepth,
				out Vector3 low,
				out float lowDepth
			);

			// Only high is above water here, so highDepth is positive while mediumDepth and
			// lowDepth are zero or negative. Each cut point sits where depth reaches zero on the
			// edge toward high: mediumDepth -1 and highDepth 1 put hmPoint halfway between medium
			// and high.
			float hmPercent = -mediumDepth / (highDepth - mediumDepth);
			float hlPercent = -lowDepth / (highDepth - lowDepth);
			Vector3 hmVector = high - medium;
			Vector3 hlVector = high - low;
			Vector3 hmPoint = medium + hmVector * hmPercent;
			Vector3 hlPoint = low + hlVector * hlPercent;

			// The only above-water piece is the tip at high; the submerged quad medium, low,
			// hlPoint, hmPoint is split into the medium and low pieces.
			var highTriangle = new BuoyantTriangle(hmPoint, hlPoint, high, this.CurrentObjectCenter, permanentTriangle);
			var mediumTriangle = new BuoyantTriangle(medium, hlPoint, hmPoint, this.CurrentObjectCenter, permanentTriangle);
			var lowTriangle = new BuoyantTriangle(medium, low, hlPoint, this.CurrentObjectCenter, permanentTriangle);

			highTriangle.DistanceAlong = permanentTriangle.DistanceAlong;
			mediumTriangle.DistanceAlong = permanentTriangle.DistanceAlong;
			lowTriangle.DistanceAlong = permanentTriangle.DistanceAlong;

			highTriangle.SetDepths(highDepth, 0f, 0f);
			mediumTriangle.SetDepths(mediumDepth, 0f, 0f);
			lowTriangle.SetDepths(mediumDepth, lowDepth, 0f);

			AboveWaterTriangles.Add(highTriangle);
			UnderWaterTriangles.Add(mediumTriangle);
			UnderWaterTriangles.Add(lowTriangle);

			permanentTriangle.SubmergedAreaCurr += mediumTriangle.Area + lowTriangle.Area;
			this.TotalSubmergedAreaCurr += mediumTriangle.Area + lowTriangle.Area;
			this.WaterLine.Add(hmPoint);
			this.WaterLine.Add(hlPoint);

			highTriangle.IsPoint0OnWaterLine = true;
			mediumTriangle.IsPoint2OnWaterLine = true;
			highTriangle.IsPoint1OnWaterLine = true;
			mediumTriangle.IsPoint1OnWaterLine = true;
			lowTriangle.IsPoint2OnWaterLine = true;
		}

		/// <summary>
		/// Sorts the three vertices by depth, highest first. Ties fall to the earlier branches, so
		/// equal depths still yield a full ordering.
		/// </summary>
		private void GetHMLPoints(in Vector3 p0, in Vector3 p1, in Vector3 p2, float depth0, float depth1, float depth2, out Vector3 high, out float highDepth, out Vector3 medium, out float mediumDepth, out Vector3 low, out float lowDepth) {
			if (depth0 >= depth1 && depth0 >= depth2) {
				high = p0;
				highDepth = depth0;

				if (depth1 > depth2) {
					medium = p1;
					mediumDepth = depth1;
					low = p2;
					lowDepth = depth2;
				} else {
					medium = p2;
					mediumDepth = depth2;
					low = p1;
					lowDepth = depth1;
				}
			} else if (depth1 >= depth0 && depth1 >= depth2) {
				high = p1;
				highDepth = depth1;

				if (depth0 > depth2) {
					medium = p0;
					mediumDepth = depth0;
					low = p2;
					lowDepth = depth2;
				} else {
					medium = p2;
					mediumDepth = depth2;
					low = p0;
					lowDepth = depth0;
				}
			} else {
				high = p2;
				highDepth = depth2;

				if (depth0 > depth1) {
					medium = p0;
					mediumDepth = depth0;
					low = p1;
					lowDepth = depth1;
				} else {
					medium = p1;
					mediumDepth = depth1;
					low = p0;
					lowDepth = depth0;
				}
			}
		}

		private void RecalculateUnderwaterLength(Transform transform) {
			this.UnderwaterLength = 0f;
			this.SubmergedPercentage = 0f;

			// With nothing submerged both values stay 0, and that drives the resistance
			// coefficient to 0 in the force calculator.
			if (UnderWaterTriangles.Count == 0) {
				return;
			}

			float min = float.MaxValue;
			float max = float.MinValue;

			// Each piece carries its permanent triangle's DistanceAlong, so the extent runs
			// between permanent-triangle centroids, not cut points. Example: values 0.2 and 0.7
			// with TotalLength 10 give 5.
			for (int i = 0; i < this.UnderWaterTriangles.Count; i++) {
				float along = this.UnderWaterTriangles[i].DistanceAlong * this.TotalLength;
				min = Mathf.Min(min, along);
				max = Mathf.Max(max, along);
			}

			this.UnderwaterLength = Mathf.Max(0f, max - min);
			// Submerged area over total surface area, kept within 0..1.
			this.SubmergedPercentage = Mathf.Clamp01(TotalSubmergedAreaCurr * this.OneOverTotalSurfaceArea);
		}

		public void DebugDrawWaterLine(Color color) {
			using (Draw.WithColor(color)) {
				// Steps by two because points are stored as segment pairs, which keeps the count
				// even.
				for (int i = 0; i < this.WaterLine.Count; i += 2) {
					Draw.Line(WaterLine[i], WaterLine[i + 1]);
				}
			}
		}

		public void DebugDrawAboveWaterTriangles(Color triangleColor, Color normalColor, bool drawNormals) {
			using (Draw.WithColor(triangleColor)) {
				foreach (BuoyantTriangle t in AboveWaterTriangles) {
					Draw.WireTriangle(t.PointWorld0, t.PointWorld1, t.PointWorld2);
				}
			}

			if (drawNormals) {
				using (Draw.WithColor(normalColor)) {
					foreach (BuoyantTriangle t in AboveWaterTriangles) {
						// Each normal is drawn as a 0.2-unit ray from the centroid.
						Draw.Ray(new Ray(t.Centroid, t.Normal), 0.2f);
					}
				}
			}
		}

		public void DebugDrawUnderWaterTriangles(Color triangleColor, Color normalColor, bool drawNormals) {
			using (Draw.WithColor(triangleColor)) {
				foreach (BuoyantTriangle t in UnderWaterTriangles) {
					Draw.WireTriangle(t.PointWorld0, t.PointWorld1, t.PointWorld2);
				}
			}

			if (drawNormals) {
				using (Draw.WithColor(normalColor)) {
					foreach (BuoyantTriangle t in UnderWaterTriangles) {
						Draw.Ray(new Ray(t.Centroid, t.Normal), 0.2f);
					}
				}
			}
		}
	}
}
