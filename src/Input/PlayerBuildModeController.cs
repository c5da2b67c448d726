/*
 * Runs the player's build mode. On each update it faces the character along camera-relative raw
 * input and makes sure a preview instance exists for the chosen buildable id. On fixed update it
 * asks the build target system for a location and shows or hides the preview, but only when the
 * camera pose, the preview rotation or the chosen buildable has changed since the last query. A
 * GUI event and OnCopyTargetBuildable change the chosen id and reset the preview, so the next
 * update instantiates the new piece.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.UI;
using IXNOREN.Utils;

namespace IXNOREN.Input {
    public class PlayerBuildModeController : PlayerSubControllerBase {
        public BuildablePreview Preview { get; private set; } = new BuildablePreview();

        /// <summary>
        /// Used until a GUI selection or a copied target replaces it.
        /// </summary>
        private string PreviewBuildableId { get; set; } = "Buildables/Wood/Foundation";

        /// <summary>
        /// Values from the last accepted query, compared in RequiresBuildTargetUpdate.
        /// </summary>
        private Vector3 LastPositionBuildTargetUpdate;
        private Quaternion LastRotationBuildTargetUpdate;
        private Quaternion LastRotationBuildPreviewUpdate;

        /// <summary>
        /// Set by a GUI selection and cleared by the next query, so that query runs even if the
        /// camera has not moved.
        /// </summary>
        private bool BuildableChanged = false;

        public PlayerBuildModeController(PlayerController controller) : base(controller) {
            // subscribe to events
            Systems.Gui.Events.BuildableResourceInvokedEvent += OnBuildableResourceInvoked;
        }

        ~PlayerBuildModeController() {
            // unsubscribe from events
            Systems.Gui.Events.BuildableResourceInvokedEvent -= OnBuildableResourceInvoked;
        }

        public override void OnStart() {
            // inherit current target lock
            if(Controller.Context.HasTargetLock) {
                Character.TriggerEntityAction(EntityActionType.TargetLock, null);
            }
        }

        public override void OnStop() {
        }

        public override void OnUpdate() {
            UpdateLookDirection();
            UpdateBuildablePreview();
        }

        private void UpdateLookDirection() {
            var cameraForward = Systems.PlayerData.PlayerCameraController.transform.forward.xnz().normalized;
            // Maps raw input x onto the camera's flattened right and z onto its flattened forward.
            // Example: input (0, 0, 1) faces the camera's forward, and zero input gives a zero
            // look vector.
            var forward = (Systems.PlayerData.PlayerCameraController.transform.right.xnz().normalized * Controller.LastRawInputDirection.x + cameraForward * Controller.LastRawInputDirection.z).normalized;
            Controller.SetLookDirection(forward, Vector3.up);
        }

        /// <summary>
        /// Clears any shown preview before instantiating the prefab for the current id.
        /// </summary>
        private void UpdateBuildablePreview() {
            if(Preview.PreviewInstance == null) {
                Systems.Build.ClearPreview();
                var prefab = Systems.Entities.EntityDictionary.Instantiate(PreviewBuildableId);
                Preview.Initialize(prefab, true);
            }
        }

        public override void OnFixedUpdate() {
            // The target query and preview update run only when the camera or preview rotation or
            // the chosen piece has changed, and once OnUpdate has made the preview's instance.
            if(Preview.PreviewInstance == null || !RequiresBuildTargetUpdate()) {
                return;
            }

            if(Systems.Build.TargetSystem.GetBuildLocation(Controller.Systems.PlayerData.PlayerCameraController, Preview)) {
                // get valid location
                Systems.Build.ShowPreview(Preview);
            } else {
                // no valid location
                Systems.Build.HidePreview();
            }
        }

        /// <summary>
        /// Stores the new pose in the same call that reports a change, so following calls return
        /// false until something moves again.
        /// </summary>
        private bool RequiresBuildTargetUpdate() {
            // has mouse / rotation / built changed
            if(BuildableChanged
                || !LastPositionBuildTargetUpdate.VectorEquals(Systems.PlayerData.PlayerCamera.transform.position)
                || !LastRotationBuildTargetUpdate.QuaternionEquals(Systems.PlayerData.PlayerCamera.transform.rotation)
                || !LastRotationBuildPreviewUpdate.QuaternionEquals(Controller.BuildModeController.Preview.Rotation)
                ) {
                // update flags
                BuildableChanged = false;
                LastPositionBuildTargetUpdate = Systems.PlayerData.PlayerCamera.transform.position;
                LastRotationBuildTargetUpdate = Systems.PlayerData.PlayerCamera.transform.rotation;
                LastRotationBuildPreviewUpdate = Controller.BuildModeController.Preview.Rotation;

                return true;
            } else {
                return false;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Reselecting the current id, compared without regard to case, is ignored.
        /// </summary>
        private void OnBuildableResourceInvoked(IGuiResource trigger, BuildSet set, string buildableId) {
            if(String.Equals(PreviewBuildableId, buildableId, StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            BuildableChanged = true;
            PreviewBuildableId = buildableId;
            Preview.Reset(true);
        }

        #endregion Event Handlers

        #region Public Methods

        /// <summary>
        /// Does nothing when the current target has no BuildableReference component.
        /// </summary>
        public void OnCopyTargetBuildable() {
            var buildableReference = Systems.Build.TargetSystem.Target.BuildableGo?.GetComponent<BuildableReference>();
            if(buildableReference == null) {
                return;
            }

            PreviewBuildableId = buildableReference.Entity.Id;
            Preview.Reset(true);
        }

        #endregion Public Methods
    }
}
