/*
 * Marks terrain points for regrowth after terraforming. The static constructor pushes RegrowthRate
 * to the global shader once, and the instance constructor subscribes to world terraform events.
 * Each event stamps a future regrowth time into the parent segment's material and passes the
 * updated regrowth map on to its layers and mesh.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World.Terraform;

namespace IXNOREN.World
{
    public sealed class RegrowthController
    {
        // Applied to the global shader
        public const float RegrowthRate = 1440f;
        
        public TerrainSegment Parent { get; }
        
        static RegrowthController()
        {
            Shader.SetGlobalFloat("_IXNORENRegrowthRate", RegrowthRate);
        }
        
        
        public RegrowthController(TerrainSegment parent)
        {
            Parent = parent;
            GameManager.Instance.World.Events.TerraformEvent += OnTerraformEvent;
        }

        ~RegrowthController()
        {
            GameManager.Instance.World.Events.TerraformEvent -= OnTerraformEvent;
        }



        private void OnTerraformEvent(TerraformMode mode, List<TerraformAdjustment> adjustments)
        {
            bool isChanged = false;
            // The deadline is the scene clock plus RegrowthRate; with TotalElapsed at 500, each
            // changed point gets 1940.
            float regrowthTime = GameManager.Instance.Scenes.Main.Clock.TotalElapsed + RegrowthRate;
            foreach (TerraformAdjustment adjustment in adjustments)
            {
                // Is non-zero?
                if (MathUtils.IsZero(adjustment.Delta, 0.0001f)) continue;
                if (Parent.TryGetTerrainCoordinate(adjustment.X, adjustment.Z, out int terrainX, out int terrainZ))
                {
                    Parent.TerrainMaterial.SetRegrowthTime(terrainX, terrainZ, regrowthTime);
                    isChanged = true;
                }
            }

            // The map is applied and propagated once per event, and only when at least one
            // adjustment was mapped to a coordinate of this segment.
            if (isChanged)
            {
                Parent.TerrainMaterial.ApplyRegrowthMap();
                Parent.TerrainLayers.SetRegrowthMap(Parent.TerrainMaterial.RegrowthMap);
                Parent.UpdateMeshMaterial();
            }
        }
    }
}
