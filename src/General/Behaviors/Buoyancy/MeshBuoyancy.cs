/*
 * Floats a rigidbody on water using its mesh. Each physics step it finds the closest water body,
 * samples wave heights on a grid patch around the object, splits the mesh into submerged and dry
 * parts against that patch, and has a force calculator turn them into one force and one torque for
 * the rigidbody. Start must succeed first, since it builds the patch, mesh and calculator that
 * FixedUpdate and the debug drawing use. If the mesh or rigidbody is missing, or the mesh is not
 * readable, the component destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.Behaviors.Buoyancy
{
    public class MeshBuoyancy : IXNORENBehaviour
    {
        public Mesh ReferenceMesh;
        public Rigidbody Rigidbody;

        /// <summary>
        /// Read only by RecalculateRigidbodyMass, which raises it to at least 10 and writes it
        /// back.
        /// </summary>
        public float Density = 200f;

        public float PressureDragLinear = 10f;
        public float PressureDragQuadratic = 10f;
        public float PressureDragFallOff = 0.5f;

        public float SuctionDragLinear = 10f;
        public float SuctionDragQuadratic = 10f;
        public float SuctionDragFallOff = 0.5f;

        public float SlammingForcePower = 2f;
        public float SlammingMaxMagnitude = 150f;
        public float SlammedTriangleThreshold = 0.9f;

        /// <summary>
        /// ForceModifier and TorqueModifier scale the calculator's output just before it is applied
        /// in FixedUpdate.
        /// </summary>
        public float ForceModifier = 1f;
        public float TorqueModifier = 1f;
        public float DepthModifier = 1f;

        public bool ApplyBuoyantForce = true;
        public bool ApplyWaterResistance = true;
        public bool ApplyPressureDrag = true;
        public bool ApplySlammingForce = true;

        public Color WaterPatchGridColor = Color.gray;
        public Color WaterPatchNormalColor = Color.blue;

        public Color WaterLineColor = Color.red;

        public Color UnderWaterTriangleColor = Color.blue;
        public Color UnderWaterTriangleNormalColor = Color.blue;
        
        public Color AboveWaterTriangleColor = Color.green;
        public Color AboveWaterTriangleNormalColor = Color.blue;

        public bool DebugDrawPatch;
        public bool DebugDrawWaterLine;
        public bool DebugDrawUnderWaterTriangles;
        public bool DebugDrawUnderWaterTriangleNormals;
        public bool DebugDrawAboveWaterTriangles;
        public bool DebugDrawAboveWaterTriangleNormals;

        /// <summary>
        /// Reads as zero before Start builds the mesh, and the two list properties below return
        /// fresh empty lists in that case, so callers can read all three at any time.
        /// </summary>
        public float SubmergedPercentage => BuoyantMesh?.SubmergedPercentage ?? 0f;

        public List<BuoyantTriangle> SlammedTriangles => ForceCalculator?.SlammedTriangles ?? new List<BuoyantTriangle>();
        public List<Vector3> WaterLine => BuoyantMesh?.WaterLine ?? new List<Vector3>();

        private WaterPatch WaterPatch;

        private BuoyantMesh BuoyantMesh;
        private BuoyantForceCalculator ForceCalculator;

        /// <summary>
        /// Sets mass to density times the volume of the box around all colliders: with Density 200
        /// and a box of 1 by 2 by 0.5, the volume is 1 and the mass becomes 200.
        /// </summary>
        private void RecalculateRigidbodyMass()
        {
            if (Rigidbody == null)
            {
                return;
            }

            Bounds? entireBounds = gameObject.GetEntireColliderBounds();
            if (entireBounds == null)
            {
                return;
            }

            Density = Mathf.Max(10f, Density);

            Vector3 bs = entireBounds.Value.size;
            float volume = bs.x * bs.y * bs.z;
            Rigidbody.mass = Density * volume;
        }

        protected virtual void Start()
        {
            // A MeshFilter on the same object supplies its shared mesh when none is assigned.
            if (ReferenceMesh == null && TryGetComponent(out MeshFilter meshFilter))
            {
                ReferenceMesh = meshFilter.sharedMesh;
            }
            Rigidbody = Rigidbody != null ? Rigidbody : GetComponent<Rigidbody>();

            if (ReferenceMesh == null || Rigidbody == null)
            {
                Logger.Error("Missing either buoyancy mesh or rigidbody in MeshBuoyancy. Unable to continue, removing component.");
                Destroy(this);
                return;
            }

            // Unity only lets scripts read vertex data from a mesh marked readable.
            if (!ReferenceMesh.isReadable)
            {
                Logger.Error($"Reference Mesh '{ReferenceMesh.name}' for MeshBuoyancy must be marked as readable in its import settings. Unable to continue, removign component.");
                Destroy(this);
                return;
            }

            BuoyantMesh = new BuoyantMesh(ReferenceMesh);

            // The diagonal of the mesh bounds is its longest extent, so a patch at least this wide
            // covers the mesh in any rotation: a 2 by 2 by 1 box gives 3.
            float minimumSideLength = Vector3.Distance(ReferenceMesh.bounds.min, ReferenceMesh.bounds.max);
            WaterPatch = new WaterPatch(minimumSideLength);

            // The threshold is copied once here, so later changes to SlammedTriangleThreshold only
            // reach the calculator through PrintDebug.
            ForceCalculator = new BuoyantForceCalculator
            {
                SlammingTrackThreshold = SlammedTriangleThreshold,
            };
        }

        /// <summary>
        /// With no water body nearby, nothing is applied and the patch and mesh keep the state from
        /// their last update.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            WaterBody water = WaterManager.GetClosestWaterBodySafe(transform.position);
            if (water == null)
            {
                return;
            }

            // 1. Build/update water patch around us.
            WaterPatch.Recalculate(water, transform.position);

            // 2. Figure out submerged area of the mesh.
            BuoyantMesh.Recalculate(WaterPatch, transform);

            // 3. Apply forces that we care about.
            (Vector3 buoyantForce, Vector3 buoyantTorque) = ForceCalculator.Calculate(this, Rigidbody, BuoyantMesh, water.WaterDensity);

            // 4. Apply all the forces and torques
            Rigidbody.AddForce(buoyantForce * ForceModifier);
            Rigidbody.AddTorque(buoyantTorque * TorqueModifier);
        }

        protected virtual void Update()
        {
            DrawDebug();
        }
        /// <summary>
        /// Uses the submerged area from the latest physics step, and needs Start to have built
        /// BuoyantMesh.
        /// </summary>
        public bool IsSubmerged()
        {
            return BuoyantMesh.TotalSubmergedAreaCurr > 0f;
        }

        /// <summary>
        /// Draws the patch and mesh as the last physics step left them.
        /// </summary>
        private void DrawDebug()
        {
            if (DebugDrawPatch)
            {
                WaterPatch.DebugDrawPatch(WaterPatchGridColor, WaterPatchNormalColor);
            }

            if (DebugDrawAboveWaterTriangles)
            {
                BuoyantMesh.DebugDrawAboveWaterTriangles(AboveWaterTriangleColor, AboveWaterTriangleNormalColor, drawNormals: DebugDrawAboveWaterTriangleNormals);
            }

            if (DebugDrawUnderWaterTriangles)
            {
                BuoyantMesh.DebugDrawUnderWaterTriangles(UnderWaterTriangleColor, UnderWaterTriangleNormalColor, drawNormals: DebugDrawUnderWaterTriangleNormals);
            }
            
            if (DebugDrawWaterLine)
            {
                BuoyantMesh.DebugDrawWaterLine(WaterLineColor);
            }
        }
    
        /// <summary>
        /// Pushes the current SlammedTriangleThreshold into the live calculator, which otherwise
        /// only receives it in Start.
        /// </summary>
        private void PrintDebug()
        {
            if (ForceCalculator != null)
            {
                ForceCalculator.SlammingTrackThreshold = SlammedTriangleThreshold;
            }
        }

        /// <summary>
        /// Puts the object 5 units above the world origin with no rotation and no linear or angular
        /// velocity.
        /// </summary>
        private void ResetDrop()
        {
            transform.position = new Vector3(0f, 5f, 0f);
            transform.rotation = Quaternion.identity;
            Rigidbody.linearVelocity = Vector3.zero;
            Rigidbody.angularVelocity = Vector3.zero;
        }
    }
}
