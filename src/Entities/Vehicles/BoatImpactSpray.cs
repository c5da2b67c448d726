/*
 * Turns hull slams into splash effects. The boat passes in its slammed triangles each fixed step,
 * a splash sound plays for the first triangle at most every quarter second, and each triangle
 * spawns a particle prefab at the nearest stored emission point. Emission points are local
 * positions with outward normals taken from a horizontal loop cut of SliceMesh and serialized with
 * the component. Each point has its own cooldown of RefreshPeriod seconds.
 */
using System.Collections.Generic;
using Drawing;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.General.Behaviors;
using IXNOREN.General.Behaviors.Buoyancy;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	[ExecuteInEditMode]
	public sealed class BoatImpactSpray : VehicleBehaviour
	{
		/// <summary>
		/// Cooldown for each emission point; since LastEmissionTime starts at zero, no point emits
		/// until Time.time reaches this value.
		/// </summary>
		public float RefreshPeriod = 1f;
		
		[OdinSerialize]
		public GameObject ParticlePrefab;
		
		[OdinSerialize]
		private List<ParticleEmissionPoint> EmissionPoints = new List<ParticleEmissionPoint>();
		
		public Mesh SliceMesh;
		public float SliceHeight;
		public float EmissionStepSize = 1f;
		public bool OverwriteExisting = true;
		public bool FlipPointSorting;

		private float LastImpactSprayAudioTrigger;

		public bool DrawEmissionPoints;
		public bool DrawEmissionNormals;

		private void Update()
		{
		}

		public void OnUpdate(List<BuoyantTriangle> slammedTriangles, List<Vector3> waterLine)
		{
			// Null or empty input plays nothing.
			if (slammedTriangles.IsNullOrEmpty())
			{
				return;
			}

			TriggerSplashAudio(slammedTriangles[0]);
			foreach (var triangle in slammedTriangles)
			{
				TriggerEmissionForSlammedTriangle(triangle);
			}
		}
		
		private void TriggerSplashAudio(BuoyantTriangle firstTriangle)
		{
			if ((Time.time - LastImpactSprayAudioTrigger) < 0.25f)
			{
				return;
			}

			LastImpactSprayAudioTrigger = Time.time;
			var boat = Vehicle as BoatController;
			// The splash audio id comes from the owning BoatController; if the vehicle is not a
			// boat, the id passed is null.
			Systems.Audio.PlayAudio(boat?.AudioSplash, AudioCategory.Effect, firstTriangle.Centroid, 1f, 20f, 1f, null);
		}

		private void TriggerEmissionForSlammedTriangle(BuoyantTriangle triangle)
		{
			// A triangle whose centroid is not within 1 unit of any point, measured on XZ, spawns
			// nothing.
			ParticleEmissionPoint point = GetNearestPoint(triangle.Centroid, 1f);
			if (point == null)
			{
				return;
			}

			if ((Time.time - point.LastEmissionTime) < RefreshPeriod)
			{
				return;
			}

			point.LastEmissionTime = Time.time;
			
			// The prefab is parented to this transform, so the stored local position and normal
			// keep it on the hull as the boat moves.
			GameObject particlePrefab = Instantiate(ParticlePrefab, transform);
			particlePrefab.AddComponent<KeepAtWaterLevel>();
            particlePrefab.transform.localPosition = point.Position;
			particlePrefab.transform.localRotation = Quaternion.LookRotation(point.Normal, Vector3.up);
		}
		
		private ParticleEmissionPoint GetNearestPoint(Vector3 position, float cutOff)
		{
			// The cutoff is squared to match the squared distances. Example: cutOff 1 and an
			// offset of 0.6 on both X and Z give 0.72, which is accepted.
			float minimumDistanceSqrd = cutOff * cutOff;
			ParticleEmissionPoint nearestPoint = null;
			foreach (var emissionPoint in EmissionPoints)
			{
				// Distance is measured on XZ only. Point positions are local and are transformed
				// to world space, so the boat's rotation is taken into account.
				Vector3 worldPoint = transform.TransformPoint(emissionPoint.Position);
				float calculatedDistanceSqrd = MathUtils.DistanceSq(position.x, position.z, worldPoint.x, worldPoint.z);
				if (calculatedDistanceSqrd < minimumDistanceSqrd)
				{
					minimumDistanceSqrd = calculatedDistanceSqrd;
					nearestPoint = emissionPoint;
				}
			}

			return nearestPoint;
		}
		
		private void GenerateEmissionPoints()
		{
			// With OverwriteExisting off, the new points are appended to the existing list.
			if (OverwriteExisting)
			{
				EmissionPoints.Clear();
			}

			var loopCut = new Utils.MeshTools.LoopCut();
			// Cuts along a horizontal plane at SliceHeight; FlipPointSorting reverses the forward
			// direction used to order the points.
			bool success = loopCut.Cut(SliceMesh, new Vector3(0f, SliceHeight, 0f), Vector3.up, Vector3.forward * (FlipPointSorting ? -1 : 1));
			if (!success)
			{
				Logger.Error("Failed to loop cut the active mesh.");
				return;
			}

			var loopCutPoints = loopCut.TraverseMirrored(EmissionStepSize);

			// First index can fail to generate correctly for whatever reason.
			for (int i = 1; i < loopCutPoints.Count; i++)
			{
				// Normals are flattened to the XZ plane and renormalized, so particles face
				// outward horizontally.
				EmissionPoints.Add(new ParticleEmissionPoint() { Position = loopCutPoints[i].Position, Normal = loopCutPoints[i].Normal.xnz().normalized });
			}
		}
		
		private void DebugDraw()
		{
			if (DrawEmissionPoints)
			{
				// Points are drawn at their stored local positions, without the transform applied.
				using var point = Draw.WithColor(Color.green);
				foreach (var emissionPoint in EmissionPoints)
				{
					Draw.WireSphere(emissionPoint.Position, 0.025f);
				}
			}
			
			if (DrawEmissionNormals)
			{
				using var normals = Draw.WithColor(Color.blue);
				foreach (var emissionPoint in EmissionPoints)
				{
					Draw.Arrow(emissionPoint.Position, emissionPoint.Position + emissionPoint.Normal * 0.2f);;
				}
			}
		}
		
		[System.Serializable]
		private sealed class ParticleEmissionPoint
		{
			public Vector3 Position;
			public Vector3 Normal;
			public float LastEmissionTime;
		}
	}
}
