/*
 * Holds one triangle's geometry and motion for the buoyancy code. A triangle built without a
 * parent keeps local vertices, and Update moves it to world space each step. A triangle built with
 * a parent is a waterline piece: it is given world vertices directly and computes its centroid,
 * normal and lever arm at once. BuoyantMesh sets the depths and submerged area, and the force
 * calculator sets the velocities and reads the rest.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors.Buoyancy {
	public sealed class BuoyantTriangle {
		private Vector3 PointLocal0;
		private Vector3 PointLocal1;
		private Vector3 PointLocal2;

		public Vector3 PointWorld0;
		public Vector3 PointWorld1;
		public Vector3 PointWorld2;
		public float PointDepth0;
		public float PointDepth1;
		public float PointDepth2;

		public Vector3 Centroid;
		public float CentroidDepth;
		public Vector3 Normal;
		public Vector3 ToCenter;
		public float Area;
		public Vector3 Velocity;
		public Vector3 VelocityPrev;
		public float Speed;
		public Vector3 VelocityDirection;
		public float DistanceAlong;

		public float DotVelocityNormal;

		public float SubmergedAreaCurr;
		public float SubmergedAreaPrev;

		public BuoyantTriangle Parent;

		public bool IsPoint0OnWaterLine;
		public bool IsPoint1OnWaterLine;
		public bool IsPoint2OnWaterLine;

		public BuoyantTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 center, BuoyantTriangle parent = null) {
			if (parent == null) {
				PointLocal0 = p0;
				PointLocal1 = p1;
				PointLocal2 = p2;
			} else {
				Parent = parent;
				PointWorld0 = p0;
				PointWorld1 = p1;
				PointWorld2 = p2;

				Recalculate(center);
			}

			// Area comes from the points as passed: local points for permanent triangles, world
			// points for pieces.
			Area = MathUtils.TriangleArea(p0, p1, p2);
		}

		public void Update(Transform transform) {
			// Rolls the submerged area over so BuoyantMesh can add this step's area to Curr after
			// the move.
			SubmergedAreaPrev = SubmergedAreaCurr;
			SubmergedAreaCurr = 0f;
			PointWorld0 = transform.TransformPoint(PointLocal0);
			PointWorld1 = transform.TransformPoint(PointLocal1);
			PointWorld2 = transform.TransformPoint(PointLocal2);
			IsPoint0OnWaterLine = false;
			IsPoint1OnWaterLine = false;
			IsPoint2OnWaterLine = false;

			Recalculate(transform.position);
		}

		public void SetDepths(float d0, float d1, float d2) {
			PointDepth0 = d0;
			PointDepth1 = d1;
			PointDepth2 = d2;
			// MathUtils.Average over the three vertex depths gives the depth that decides which
			// faces receive forces.
			CentroidDepth = MathUtils.Average(PointDepth0, PointDepth1, PointDepth2);
		}

		private void Recalculate(Vector3 center) {
			Centroid = MathUtils.TriangleCentroid(PointWorld0, PointWorld1, PointWorld2);
			Normal = MathUtils.TriangleNormalCCW(PointWorld0, PointWorld1, PointWorld2);
			ToCenter = (center - Centroid);

			// Turns the normal away from the center whatever the winding; a zero dot leaves it
			// unchanged.
			if (Vector3.Dot(ToCenter, Normal) > 0f) {
				Normal = -Normal;
			}
		}

		public void UpdateVelocity(Vector3 meshVelocity, Vector3 meshAngularVelocity) {
			// The previous velocity is kept for the slamming term, which compares this step with
			// the last.
			VelocityPrev = Velocity;
			// Point velocity of a rigid body. ToCenter runs from the centroid to the center, so it
			// is negated to give the lever arm from the center.
			Velocity = meshVelocity + Vector3.Cross(meshAngularVelocity, -ToCenter);
			VelocityDirection = Velocity.normalized;
			Speed = Velocity.magnitude;
			// A zero velocity normalizes to zero, which makes this dot 0.
			DotVelocityNormal = Vector3.Dot(VelocityDirection, Normal);
		}

		public float GetOriginalArea() {
			// Pieces report their parent's area, so area ratios are measured against the unsplit
			// triangle.
			return Parent?.Area ?? Area;
		}
	}
}
