/*
 * Player character controller. It routes raw Input System actions to a per-mode input handler and
 * runs a per-mode logic sub-controller. Start subscribes to input, mode-switch, entity and
 * terraform events, and OnDestroy removes the same five subscriptions; the two must stay paired.
 * On an input mode switch, it builds a fresh input handler for the new mode and swaps the logic
 * sub-controller, calling OnStop on the old one before OnStart on the new. Update and FixedUpdate
 * forward to the active sub-controller. The controller also handles target-lock actions, camera
 * shake when the player's strikes land, vehicle mode toggling and lifting the player above newly
 * raised terrain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Entities;
using IXNOREN.Entities.Vehicles;
using IXNOREN.General.Behaviors;
using IXNOREN.Utils;
using IXNOREN.World.Terraform;
using static IXNOREN.Entities.EntityHitBox;

namespace IXNOREN.Input
{
    public class PlayerController : HumanoidCharacterController
    {
        /// <summary>
        /// Latest non-zero movement input, written by the game input handler and read for freeform
        /// look and target-lock alignment; it is zero while no move input is held.
        /// </summary>
        public Vector3 LastRawInputDirection;
        private PlayerInputHandlerBase InputHandler { get; set; }
        /// <summary>
        /// Null in modes without a sub-controller, such as Menu; the update methods skip it then.
        /// </summary>
        private PlayerSubControllerBase LogicSubController { get; set; }

        public PlayerGameModeController GameModeController { get; private set; }
        public PlayerBuildModeController BuildModeController { get; private set; }
        public PlayerVehicleModeController VehicleModeController { get; private set; }

        protected override void Start()
        {
            base.Start();

            // register for player input events
            Systems.UnityPlayerInput.onActionTriggered += OnInput;
            Systems.Input.InputModeSwitchEvent += OnInputModeSwitch;
            Systems.Entities.Events.EntityStruckEvent += OnEntityStruck;
            Systems.Entities.Events.EntityDestroyedEvent += OnEntityDestroyed;
            Systems.World.Events.TerraformEvent += OnTerraformEvent;

            // initialize input handler
            InputHandler = PlayerInputHandlerBase.Create(this, InputMode.Game);

            // initialize player sub-controllers
            GameModeController = new PlayerGameModeController(this);
            BuildModeController = new PlayerBuildModeController(this);
            VehicleModeController = new PlayerVehicleModeController(this);

            // initialize the logic sub-controller
            LogicSubController = GameModeController;
            // The first sub-controller is started directly, because no switch event fires for the
            // starting mode.
            LogicSubController.OnStart();
        }

        protected void OnDestroy()
        {
            // unregister from player input events
            Systems.UnityPlayerInput.onActionTriggered -= OnInput;
            Systems.Input.InputModeSwitchEvent -= OnInputModeSwitch;
            Systems.Entities.Events.EntityStruckEvent -= OnEntityStruck;
            Systems.Entities.Events.EntityDestroyedEvent -= OnEntityDestroyed;
            Systems.World.Events.TerraformEvent -= OnTerraformEvent;
        }

        protected override void Update()
        {
            base.Update();

            // update the active logic sub-controller
            LogicSubController?.OnUpdate();
        }

        private void FixedUpdate()
        {
            // update the active logic sub-controller
            LogicSubController?.OnFixedUpdate();
        }

        private void OnInputModeSwitch(InputMode from, InputMode to)
        {
            // A repeated mode is ignored, so the handler and sub-controller are not rebuilt or
            // restarted.
            if (from == to) return;

            SwitchInputHandler(from, to);
            SwitchLogicSubController(from, to);
        }

        private void SwitchInputHandler(InputMode from, InputMode to)
        {
            // create a new input handler for the input mode
            InputHandler = PlayerInputHandlerBase.Create(this, to);

            // clear target buildable
            if (from == InputMode.Build && to != InputMode.Menu)
            {
                Systems.Build.HidePreview();
                Systems.Build.TargetSystem.Target.Clear();
            }

            // set the interceptor for the vehicle
            if (to == InputMode.Vehicle)
            {
                // A missing vehicle leaves the interceptor null, the same as in any other mode.
                InputHandler.Interceptor = Vehicle?.PlayerInputInterceptor;
            }
            else InputHandler.Interceptor = null;
        }

        private void SwitchLogicSubController(InputMode from, InputMode to)
        {
            var fromController = GetLogicSubController(from);
            var toController = GetLogicSubController(to);

            // Game and Terraform share one sub-controller, so switching between them doesn't stop
            // or restart it. Switching to Menu stops the current one and leaves LogicSubController
            // null; going from Menu to Build only starts the Build controller.
            if (fromController != toController)
            {
                fromController?.OnStop();
                toController?.OnStart();
                LogicSubController = toController;
            }
        }
        private PlayerSubControllerBase GetLogicSubController(InputMode mode)
        {
            switch (mode)
            {
                case InputMode.Build:
                    return BuildModeController;

                case InputMode.Vehicle:
                    return VehicleModeController;

                case InputMode.Terraform:
                case InputMode.Game:
                    return GameModeController;
            }

            // Menu, Dead and any other unlisted mode have no logic sub-controller.
            return null;
        }

        public void OnInput(InputAction.CallbackContext context)
        {
            // Every triggered action goes to the current handler, which dispatches it by action.
            InputHandler?.OnInput(context);
        }

        // ------------------------------- Entity Actions

        /// <summary>
        /// Handle a <see cref="EntityActionType"/>. Returning <see langword="true"/> allows the event to propagate
        /// down to base classes. Otherwise, returning <see langword="false"/> causes the event to stop propagation.
        /// </summary>
        public override bool OnEntityActionTriggered(EntityActionType actionType, object data)
        {
            // handle the base functionality
            if (base.OnEntityActionTriggered(actionType, data)) return true;

            switch (actionType)
            {
                case EntityActionType.TargetLock:
                    OnActionTargetLock(data);
                    return true;
            }

            return false;
        }

        private bool OnActionTargetLock(object data)
        {
            var target = data as CharacterEntity;
            // Acts as a toggle: an existing lock, or data that is not a CharacterEntity (including
            // none), clears the lock.
            if (Context.HasTargetLock ||
                (target == null))
            {
                UpdateContextTarget(Guid.Empty);

                // A moving player goes back to moving forward, matching the freeform movement
                // style that the clear sets.
                if (Context.IsMoving)
                {
                    SetInputDirection(Vector3.forward);
                }
                return true;
            }

            UpdateContextTarget(target.InstanceGuid);
            return true;
        }

        private void UpdateContextTarget(Guid entityId)
        {
            // update contextual target
            var entity = Systems.Entities.GetEntity(entityId);
            // An id that resolves to no entity clears the lock and returns movement to freeform; a
            // found entity sets the lock, the target id and the locked style together.
            if (entity == null)
            {
                Context.HasTargetLock = false;
                Context.LockedTarget = Guid.Empty;
                Context.MovementStyle = MovementInputStyle.Freeform;
            }
            else
            {
                Context.HasTargetLock = true;
                Context.LockedTarget = entityId;
                Context.MovementStyle = MovementInputStyle.TargetLocked;

                // align to towards the target
                var gameObject = ((MonoBehaviour)entity).transform;
                var playerObject = ((MonoBehaviour)Systems.PlayerData.Player).transform;
                var lookDirection = (gameObject.position - playerObject.position).normalized;
                // The player is turned straight toward the target at the moment of locking.
                SetLookDirection(lookDirection, Vector3.up, true);
            }
            // Fired on both lock and unlock, with the id that was passed in.
            Systems.Entities.Events.TriggerPlayerTargetLockEvent(entityId);
        }

        /// <summary>
        /// Triggered when an entity is struck.
        /// </summary>
        private void OnEntityStruck(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            // if not the player, ignore
            if (strikerEntityId != Entity.InstanceGuid) return;

            HandlePlayerAttackRecoil(struckEntityId, strikerEntityId, weaponId, point, normal);
        }

        private void HandlePlayerAttackRecoil(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal)
        {
            var entity = Systems.Entities.GetEntity(struckEntityId);

            // apply recoil for vunerable surfaces
            if (entity.SurfaceType == SurfaceMaterial.None) return;
            if (entity.SurfaceAllowsPassThrough) return;

            // apply recoil based upon surface hardness
            switch (entity.SurfaceHardness)
            {
                // Harder surfaces shake the camera more: 0.35, 0.5 and 0.65 strength. Hardness
                // values without a case give no shake.
                case SurfaceHardness.Low:
                    Shake.Apply(Systems.PlayerData.PlayerCameraGo, new Shake.ShakeDescriptor { Strength = 0.35f });
                    break;
                case SurfaceHardness.Medium:
                    Shake.Apply(Systems.PlayerData.PlayerCameraGo, new Shake.ShakeDescriptor { Strength = 0.5f });
                    break;
                case SurfaceHardness.High:
                    Shake.Apply(Systems.PlayerData.PlayerCameraGo, new Shake.ShakeDescriptor { Strength = 0.65f });
                    break;
            }
        }

        // ------------------------------- Entity Lifecycles

        protected override void OnEntityEnteredVehicle(VehicleController vehicle)
        {
            base.OnEntityEnteredVehicle(vehicle);

            // toggle on vehicle mode
            Systems.Input.SetModeActive(InputMode.Vehicle, true);
        }

        protected override void OnEntityExitedVehicle()
        {
            base.OnEntityExitedVehicle();

            // toggle off vehicle mode
            Systems.Input.SetModeActive(InputMode.Vehicle, false);
        }

        private void OnEntityDestroyed(Entity entity, string sceneId)
        {
            // clear target lock is the entity is the locked target
            if (Context.LockedTarget == entity.InstanceGuid)
            {
                Entity.TriggerEntityAction(EntityActionType.TargetLock);
            }
        }

        public override void OnPlayerRespawn()
        {
            base.OnPlayerRespawn();

            ToggleController(true);

            // unarm the player
            Context.IsArmed = false;
        }

        // ------------------------------- Other Stuff
        private void OnTerraformEvent(TerraformMode mode, List<TerraformAdjustment> adjustments)
        {
            // Every terraform event triggers the check, wherever the edit was made.
            var terrainHeight = Systems.World.Terrain.GetInterpolatedHeight(transform.position.x, transform.position.z);
            // Example: terrain raised to 5.0 with the player at 4.99 gives 4.99 < 5.01, so the
            // player moves to 5.02. That is 0.01 above the threshold, so a later unrelated event
            // doesn't move the player again.
            if (transform.position.y < terrainHeight + .01f)
            {
                var position = new Vector3(transform.position.x, terrainHeight + .02f, transform.position.z);
                SetPositionOverride(position, false);
            }
        }
    }
}
