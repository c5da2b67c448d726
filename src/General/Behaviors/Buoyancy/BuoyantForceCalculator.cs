/*
 * Sums the force and torque that fluid applies to a rigid body in one step, using a mesh already
 * split into underwater and above-water triangles. Calculate resets the running sums and refreshes
 * a resistance coefficient and each triangle's point velocity. It then runs each enabled term
 * (hydrostatic lift, surface friction, pressure and suction drag, slamming) over the underwater
 * triangles, and every term adds its result through AddForce. It reads the triangle lists and
 * UnderwaterLength, so BuoyantMesh.Recalculate must run first for the same step.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors.Buoyancy {
	public sealed class BuoyantForceCalculator {
		private Vector3 SumForce;
		private Vector3 SumTorque;

		private float ResistanceCoefficient;

		/// <summary>
		/// Refilled on each Calculate with underwater triangles whose submerged area grew by at
		/// least SlammingTrackThreshold of their original area in one step; it stays empty when
		/// slamming is disabled.
		/// </summary>
		public List<BuoyantTriangle> SlammedTriangles = new List<BuoyantTriangle>();
		public float SlammingTrackThreshold = 0.9f;

		public (Vector3 forces, Vector3 torques) Calculate(MeshBuoyancy buoyancy, Rigidbody rigidbody, BuoyantMesh mesh, float fluidDensity) {
			SumForce = Vector3.zero;
			SumTorque = Vector3.zero;

			UpdateResistanceCoefficient(fluidDensity, rigidbody.linearVelocity.magnitude, mesh.UnderwaterLength);
			// Velocities must be refreshed before any term runs, since friction, drag and slamming
			// all read Velocity, Speed and DotVelocityNormal.
			UpdateVelocities(rigidbody, mesh);
			SlammedTriangles.Clear();

			if (buoyancy.ApplyBuoyantForce) {
				CalculateHydrostaticForce(mesh, fluidDensity, buoyancy.DepthModifier);
			}

			if (buoyancy.ApplyWaterResistance) {
				CalculateWaterResistance(mesh, fluidDensity);
			}

			if (buoyancy.ApplyPressureDrag) {
				CalculatePressureDrag(mesh, buoyancy);
			}

			if (buoyancy.ApplySlammingForce) {
				CalculateSlammingForce(mesh, buoyancy, rigidbody.mass);
			}

			return (SumForce, SumTorque);
		}

		private void UpdateVelocities(Rigidbody rigidbody, BuoyantMesh mesh) {
			foreach (BuoyantTriangle t in mesh.UnderWaterTriangles) {
				t.UpdateVelocity(rigidbody.linearVelocity, rigidbody.angularVelocity);
			}

			foreach (BuoyantTriangle t in mesh.AboveWaterTriangles) {
				t.UpdateVelocity(rigidbody.linearVelocity, rigidbody.angularVelocity);
			}
		}

		private void UpdateResistanceCoefficient(float fluidDensity, float velocity, float length) {
			const float FluidKinematicViscosity = 0.00002f;
			// Example: density 1000, speed 2 and length 10 give a Reynolds number of 1e9, log10 of
			// 9, and a coefficient of 0.075 / 49, about 0.0015. At zero speed or zero underwater
			// length the number is 0, Log10 gives negative infinity and the coefficient comes out
			// as 0.
			float reynoldsNumber = (fluidDensity * velocity * length) / FluidKinematicViscosity;
			ResistanceCoefficient = 0.075f / Mathf.Pow((Mathf.Log10(reynoldsNumber) - 2f), 2f);

			// NaN comes from a negative or NaN Reynolds number, for example from a negative
			// density or length.
			if (float.IsNaN(ResistanceCoefficient)) {
				ResistanceCoefficient = 0f;
			}
		}

		private void CalculateHydrostaticForce(BuoyantMesh mesh, float fluidDensity, float depthModifier) {
			for (int i = 0; i < mesh.UnderWaterTriangles.Count; i++) {
				BuoyantTriangle t = mesh.UnderWaterTriangles[i];

				// Only submerged faces whose normal points down get lift, so the upward push comes
				// from the underside.
				if (t.CentroidDepth >= 0f || t.Normal.y >= 0f) {
					continue;
				}

				// CentroidDepth and Normal.y are both negative here, so the vertical part is
				// positive: gravity (0,-9.81,0), normal y -1, depth -2, density 1000, area 0.5 and
				// modifier 1 give 9810 upward.
				Vector3 submergedPressureForce = Vector3.Scale(-Physics.gravity, t.Normal) * fluidDensity * (t.CentroidDepth * depthModifier) * t.Area;
				submergedPressureForce.x = 0f;
				submergedPressureForce.z = 0f;

				AddForce(submergedPressureForce, t);
			}
		}

		private void CalculateWaterResistance(BuoyantMesh mesh, float fluidDensity) {
			for (int i = 0; i < mesh.UnderWaterTriangles.Count; i++) {
				BuoyantTriangle t = mesh.UnderWaterTriangles[i];

				if (t.CentroidDepth >= 0f) {
					continue;
				}

				// Projects velocity onto the triangle plane; the friction acts along the surface
				// against the motion, scaled by speed squared.
				Vector3 surfaceFriction = Vector3.Cross(t.Normal, Vector3.Cross(t.Velocity, t.Normal)).normalized;
				// If velocity lies along the normal, the tangential part is zero and normalized
				// returns zero, so the face adds no friction.
				Vector3 frictionDirection = -t.Speed * surfaceFriction;
				// The magnitude is 0.5·density·Speed²·Area·coefficient·(1 + DistanceAlong).
				// DistanceAlong is 1 at the mesh's minimum-z end, so friction there is up to twice
				// that at the maximum-z end.
				Vector3 friction = 0.5f * fluidDensity * (frictionDirection * frictionDirection.magnitude) * t.Area * ResistanceCoefficient * (1f + t.DistanceAlong);

				AddForce(friction, t);
			}
		}

		private void CalculatePressureDrag(BuoyantMesh mesh, MeshBuoyancy buoyancy) {
			for (int i = 0; i < mesh.UnderWaterTriangles.Count; i++) {
				BuoyantTriangle t = mesh.UnderWaterTriangles[i];

				if (t.CentroidDepth >= 0f) {
					continue;
				}

				Vector3 drag;

				// Faces moving into the water get pressure drag against the normal; faces moving
				// away get suction drag along the normal, which also points it back.
				if (t.DotVelocityNormal > 0f) {
					drag = -(buoyancy.PressureDragLinear * t.Speed + buoyancy.PressureDragQuadratic * t.Speed * t.Speed) * t.Area * t.DotVelocityNormal * buoyancy.PressureDragFallOff * t.Normal;
				} else {
					drag = (buoyancy.SuctionDragLinear * t.Speed + buoyancy.SuctionDragQuadratic * t.Speed * t.Speed) * t.Area * -t.DotVelocityNormal * buoyancy.SuctionDragFallOff * t.Normal;
				}

				AddForce(drag, t);
			}
		}

		private void CalculateSlammingForce(BuoyantMesh mesh, MeshBuoyancy buoyancy, float mass) {
			for (int i = 0; i < mesh.UnderWaterTriangles.Count; i++) {
				BuoyantTriangle t = mesh.UnderWaterTriangles[i];

				// Only faces moving outward along their normal can slam.
				if (t.DotVelocityNormal <= 0f) {
					continue;
				}

				Vector3 primaryVelocityComponent = t.Velocity * t.SubmergedAreaCurr;
				Vector3 secondaryVelocityComponent = t.VelocityPrev * t.SubmergedAreaPrev;
				// Change of velocity times submerged area over one fixed step, divided by the
				// unsplit area, so a waterline piece is measured against its parent triangle.
				Vector3 normalAcceleration = (primaryVelocityComponent - secondaryVelocityComponent) / (t.GetOriginalArea() * Time.fixedDeltaTime);
				float magnitude = normalAcceleration.magnitude;

				// This face's share of the body's momentum is twice its share of the total surface
				// area.
				Vector3 momentum = mass * t.Velocity * (2f * t.Area * mesh.OneOverTotalSurfaceArea);
				// The ratio to SlammingMaxMagnitude is clamped to 0..1 and raised to
				// SlammingForcePower. The force therefore never exceeds DotVelocityNormal times
				// this momentum, and it acts against the face velocity.
				Vector3 slammingForce = -Mathf.Pow(Mathf.Clamp(magnitude / buoyancy.SlammingMaxMagnitude, 0f, 1f), buoyancy.SlammingForcePower) * t.DotVelocityNormal * momentum;

				// Example: original area 1, previous submerged area 0.05 and current area 1 give
				// 0.95, which meets the 0.9 default, so the triangle is tracked.
				if ((t.SubmergedAreaCurr - t.SubmergedAreaPrev) / t.GetOriginalArea() >= SlammingTrackThreshold) {
					SlammedTriangles.Add(t);
				}

				AddForce(slammingForce, t);
			}
		}

		private void AddForce(Vector3 force, BuoyantTriangle triangle) {
			// -ToCenter is the lever arm from the transform position to the centroid, so torque is
			// taken about that position.
			Vector3 torque = Vector3.Cross(-triangle.ToCenter, force);
			SumForce += force;
			SumTorque += torque;
		}
	}
}
