/*
 * Builds a wake trail behind the boat. Each time the boat has moved MinimumDistanceBetweenVertex
 * on XZ, a new edge WakeWidth wide is added across its heading. The trail mesh is rebuilt only
 * when an edge was added or the trail reports a change over WakeLifetime. The wake registers with
 * WaterWakePass at Start, and on destroy it unregisters and unloads the trail.
 */
using UnityEngine;
using IXNOREN.General.Rendering.RenderFeature;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	public sealed class BoatWake : VehicleBehaviour
	{
		public Mesh TrailMeshMesh;
		public float WakeMinimumSpeed = 5f;
		public float WakeMaximumSpeed = 10f;
		public float WakeLifetime = 2f;
		public float MinSubmerged = 0.25f;
		public float MaxSubmerged = 0.65f;
		public float WakeWidth = 4f;
		public float MinimumDistanceBetweenVertex = 0.5f;

		private Vector3 LastPlacementPoint;
		private BoatController Boat => (BoatController)Vehicle;

		public TrailMesh TrailMesh { get; private set; }

		private void Start()
		{
			TrailMesh = new TrailMesh("BoatWake", 64);
			
			WaterWakePass.AddWaterWake(this);
		}
		
		private void OnDestroy()
		{ 
			WaterWakePass.RemoveWaterWake(this);
			TrailMesh.Unload();
		}

		private void FixedUpdate()
		{
			// LastPlacementPoint starts at the origin, so the first fixed step adds an edge unless
			// the boat is already within the minimum distance of the origin.
			float distance = Vector3.Distance(LastPlacementPoint.xnz(), transform.position.xnz());
			bool dirty = false;
			if (distance >= MinimumDistanceBetweenVertex)
			{
				ExtendWake();
				LastPlacementPoint = transform.position;
				dirty = true;
			}

			if (TrailMesh.OnUpdate(WakeLifetime))
			{
				dirty = true;
			}
			
			if (dirty)
			{
				TrailMesh.Rebuild();
				TrailMeshMesh = TrailMesh.Mesh;
			}
		}

		private void ExtendWake()
		{
			Vector3 position = transform.position.xnz();
			Vector3 right = transform.right.xnz();
			Vector3 left = position - right * (WakeWidth * 0.5f);
			Vector3 right2 = position + right * (WakeWidth * 0.5f);

			// Intensity rises from 0 at WakeMinimumSpeed to 1 at WakeMaximumSpeed, so 7.5 with 5
			// and 10 gives 0.5. It is zero when the submerged share is outside
			// MinSubmerged..MaxSubmerged.
			float multiplier = Mathf.Clamp01((Vehicle.CurrentSpeed - WakeMinimumSpeed) / (WakeMaximumSpeed - WakeMinimumSpeed));
			float submergedPercentage = Boat.Buoyancy.SubmergedPercentage;
			if (submergedPercentage < MinSubmerged || submergedPercentage > MaxSubmerged)
			{
				multiplier = 0f;
			}

			TrailMesh.AddEdge(left, right2, Vector3.up, transform.forward.xnz().normalized, multiplier);
		}
	}
}
