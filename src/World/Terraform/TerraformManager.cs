using System.Collections.Generic;
using UnityEngine;
using IXNOREN.UI;
using IXNOREN.Utils;

namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Runs terraform actions on the main scene's terrain. It keeps the player's target on the
    /// ground the camera looks at, takes the player's mode from the terraform action bar, and raises
    /// the world's terraform events with the result of each action.
    /// </summary>
    public sealed class TerraformManager : IXNORENBehaviour, ISystemManager
    {
        /// <summary>
        /// Distance between the height samples taken along the camera's view to find the ground.
        /// </summary>
        private const float AimStep = 0.25f;

        /// <summary>
        /// Radius of the circle a terraform action covers, in terrain cells.
        /// </summary>
        public float Radius = 2f;

        /// <summary>
        /// Farthest the aimed ground may lie from the acting entity, in world units.
        /// </summary>
        public float MaxRange = 10f;

        public TerraformTarget PlayerTarget { get; } = new TerraformTarget();

        public bool IsReady => true;

        #region SMC

        public bool Initialize()
        {
            Systems.Gui.Events.TerraformResourceInvokedEvent += OnTerraformResourceInvoked;
            return true;
        }

        public void PostInitialize()
        {
        }

        public bool Shutdown()
        {
            Systems.Gui.Events.TerraformResourceInvokedEvent -= OnTerraformResourceInvoked;
            return true;
        }

        #endregion

        private void Update()
        {
            if (!IsUpdateReady())
            {
                return;
            }

            AimPlayerTarget();
        }

        /// <summary>
        /// Applies the target's mode around its position. A target out of range, on ground too
        /// steep for the tool's limits, or under a buildable raises the failure event instead;
        /// otherwise the changed terrain is rebuilt and the terraform event carries every visited
        /// cell.
        /// </summary>
        public void OnTerraformAction(TerraformTarget target)
        {
            Arda world = Systems.World;
            if (world?.Terrain == null || target.Mode == TerraformMode.None)
            {
                return;
            }

            if (!target.HasPosition)
            {
                world.Events.TriggerTerraformFailedEvent(target.Mode, true, false, false, target.Source);
                return;
            }

            TerrainGrid terrain = world.Terrain;
            Bounds bounds = MathUtils.CreateBounds(0, terrain.WorldDimensions - 1, terrain.MinHeight, terrain.MaxHeight, 0, terrain.WorldDimensions - 1);
            var shape = new Circle(bounds, (int)target.Position.x, (int)target.Position.z, Radius, 1);

            bool tooSteep = IsTooSteep(terrain, target, shape);
            bool isBlocked = IsBlocked(target);
            if (tooSteep || isBlocked)
            {
                world.Events.TriggerTerraformFailedEvent(target.Mode, false, tooSteep, isBlocked, target.Source);
                return;
            }

            (bool wasTerrainModified, List<TerraformAdjustment> adjustments) = CreateOperation(target, shape).Execute(world, shape);
            if (!wasTerrainModified)
            {
                return;
            }

            terrain.RebuildTerrainSegments();
            world.Events.TriggerTerraformEvent(target.Mode, adjustments);
        }

        private static TerraformOperationBase CreateOperation(TerraformTarget target, Circle shape)
        {
            switch (target.Mode)
            {
                case TerraformMode.Raise:
                    return new RaiseOperation(target.RaiseLowerAmount);
                case TerraformMode.Lower:
                    return new LowerOperation(target.RaiseLowerAmount);
                default:
                    return new FlattenOperation(FlattenType.Origin, 1f, 1f, shape.CenterX, shape.CenterZ);
            }
        }

        /// <summary>
        /// A raise needs the ground's span within RaiseMaxDelta, a flatten needs every cell within
        /// FlattenMaxDelta of the center; lowering has no limit.
        /// </summary>
        private static bool IsTooSteep(TerrainGrid terrain, TerraformTarget target, Circle shape)
        {
            float minHeight = float.MaxValue;
            float maxHeight = float.MinValue;
            shape.ForEach((x, z) =>
            {
                float height = terrain.GetHeight(x, z);
                minHeight = Mathf.Min(minHeight, height);
                maxHeight = Mathf.Max(maxHeight, height);
            });

            // An empty shape has nothing to change.
            if (minHeight > maxHeight)
            {
                return false;
            }

            switch (target.Mode)
            {
                case TerraformMode.Raise:
                    return maxHeight - minHeight > target.RaiseMaxDelta;
                case TerraformMode.Flatten:
                    float centerHeight = terrain.GetHeight(shape.CenterX, shape.CenterZ);
                    return maxHeight - centerHeight > target.FlattenMaxDelta || centerHeight - minHeight > target.FlattenMaxDelta;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Buildables standing on the covered ground block it.
        /// </summary>
        private bool IsBlocked(TerraformTarget target)
        {
            var halfExtents = new Vector3(Radius, Radius, Radius);
            return PhysicsUtils.IsThereBoxOverlap(target.Position, halfExtents, Quaternion.identity, LayerMasks.OnlyBuildable, true);
        }

        /// <summary>
        /// Walks the camera's view over the heightmap; the first sample at or below the ground is
        /// the aim, kept only when it lies within MaxRange of the player.
        /// </summary>
        private void AimPlayerTarget()
        {
            var player = Systems.PlayerData.Player;
            var camera = Systems.PlayerData.PlayerCamera;
            TerrainGrid terrain = Systems.World?.Terrain;

            PlayerTarget.Source = player;
            if (player == null || camera == null || terrain == null)
            {
                PlayerTarget.ClearPosition();
                return;
            }

            Vector3 origin = camera.transform.position;
            Vector3 direction = camera.transform.forward;
            Vector3 playerPosition = player.transform.position;
            float reach = Vector3.Distance(origin, playerPosition) + MaxRange;

            for (float distance = 0f; distance <= reach; distance += AimStep)
            {
                Vector3 sample = origin + direction * distance;
                if (!terrain.IsValidTerrainPosition(sample.x, sample.z))
                {
                    continue;
                }

                float groundHeight = terrain.GetInterpolatedHeight(sample.x, sample.z);
                if (sample.y > groundHeight)
                {
                    continue;
                }

                var ground = new Vector3(sample.x, groundHeight, sample.z);
                if (Vector3.Distance(ground, playerPosition) > MaxRange)
                {
                    break;
                }

                PlayerTarget.SetPosition(ground);
                return;
            }

            PlayerTarget.ClearPosition();
        }

        /// <summary>
        /// A terraform action bar button sets the player's mode.
        /// </summary>
        private void OnTerraformResourceInvoked(TerraformGuiResource trigger)
        {
            PlayerTarget.SetMode(trigger.TerraformMode);
        }
    }
}
