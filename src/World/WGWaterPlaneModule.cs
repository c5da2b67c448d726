/*
 * Water module holding a plane prefab and a fixed altitude under the name "Water Plane", with all
 * four lifecycle hooks left as empty bodies.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WGWaterPlaneModule : WGWaterModuleBase
    {
        public GameObject WaterPlanePrefab;
        public float FixedAltitude;

        public override string Name => "Water Plane";

        public override void Setup()
        {
            
        }

        public override void Generate()
        {
            
        }

        public override void Apply()
        {
            
        }

        public override void TearDown()
        {
            
        }
    }
}
