/*
 * Tracks the player's input mode with separate flags for menu, dead, vehicle, build and terraform,
 * and turns them into one CurrentMode by fixed priority. Each setter stores its flag, but it
 * changes the cursor and raises MenuVisibilityEvent and InputModeSwitchEvent only when the
 * resolved mode changes. Releasing the ToggleBuildMode action flips build or terraform, depending
 * on the secondary mode that the player's weapon last reported through the item events. Initialize
 * subscribes to player input and opens in menu mode, PostInitialize adds the weapon subscription,
 * and Shutdown removes both.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Items;
using IXNOREN.SaveLoad.SaveObjects;

namespace IXNOREN.Input
{
    public sealed class InputManager : IXNORENBehaviour, ISystemManager
    {
        public delegate void OnInputModeSwitch(InputMode from, InputMode to);

        public delegate void OnMenuVisibility(bool visible);

        /// <summary>
        /// Set only by weapon secondary-mode events. It picks which mode ToggleBuildMode flips, and
        /// None makes the toggle clear both build and terraform.
        /// </summary>
        private InputMode SecondaryInputMode;

        public event OnMenuVisibility MenuVisibilityEvent;
        public event OnInputModeSwitch InputModeSwitchEvent;

        public bool IsReady => true;

        /// <summary>
        /// Several flags can be true at once, and the first in this order wins. For example, with
        /// Vehicle and Build both set, this returns Vehicle.
        /// </summary>
        public InputMode CurrentMode {
            get {
                if (IsMenuModeActive)
                    return InputMode.Menu;

                if (IsDeadModeActive)
                    return InputMode.Dead;

                if (IsVehicleModeActive)
                    return InputMode.Vehicle;

                if (IsBuildModeActive)
                    return InputMode.Build;

                if (IsTerraformModeActive)
                    return InputMode.Terraform;

                return InputMode.Game;
            }
        }

        public Vector2 MousePosition => Mouse.current.position.ReadValue();

        public bool IsMenuModeActive { get; private set; }

        public bool IsBuildModeActive { get; private set; }

        public bool IsTerraformModeActive { get; private set; }

        public bool IsVehicleModeActive { get; private set; }

        public bool IsDeadModeActive { get; private set; }

        /// <summary>
        /// Game, None and other values match no case and change nothing.
        /// </summary>
        public void SetModeActive(InputMode mode, bool active)
        {
            switch (mode) {
                case InputMode.Menu:
                    SetMenuModeActive(active);
                    break;
                case InputMode.Build:
                    SetBuildModeActive(active);
                    break;
                case InputMode.Terraform:
                    SetTerraformModeActive(active);
                    break;
                case InputMode.Vehicle:
                    SetVehicleModeActive(active);
                    break;
                case InputMode.Dead:
                    SetDeadModeActive(active);
                    break;
            }
        }

        /// <summary>
        /// Menu has top priority, so any real change of this flag changes the resolved mode. Cursor
        /// visibility therefore follows the flag, and both events fire.
        /// </summary>
        public void SetMenuModeActive(bool active)
        {
            if (active == IsMenuModeActive)
                return;

            var previous = CurrentMode;
            IsMenuModeActive = active;
            var current = CurrentMode;

            if (previous == current)
                return;

            // The cursor is confined to the window in every mode. Only its visibility differs: it
            // is shown while the menu is open and hidden otherwise.
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = IsMenuModeActive;

            MenuVisibilityEvent?.Invoke(IsMenuModeActive);
            InputModeSwitchEvent?.Invoke(previous, current);
        }

        /// <summary>
        /// Example: with the menu open, SetBuildModeActive(true) stores the flag but resolves to
        /// Menu before and after, so it returns silently. Closing the menu later resolves to Build,
        /// and SetMenuModeActive raises the switch from Menu to Build.
        /// </summary>
        private void SetBuildModeActive(bool active)
        {
            if (active == IsBuildModeActive)
                return;

            var previous = CurrentMode;
            IsBuildModeActive = active;
            var current = CurrentMode;

            if (previous == current)
                return;

            // Reaching here means the menu flag is off, because an open menu would have resolved
            // to Menu both times. Hiding the cursor and reporting the menu as hidden is therefore
            // consistent.
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;

            MenuVisibilityEvent?.Invoke(false);
            InputModeSwitchEvent?.Invoke(previous, current);
        }

        private void SetTerraformModeActive(bool active)
        {
            if (active == IsTerraformModeActive)
                return;

            var previous = CurrentMode;
            IsTerraformModeActive = active;
            var current = CurrentMode;

            if (previous == current)
                return;

            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;

            MenuVisibilityEvent?.Invoke(false);
            InputModeSwitchEvent?.Invoke(previous, current);
        }

        private void SetVehicleModeActive(bool active)
        {
            if (active == IsVehicleModeActive)
                return;

            var previous = CurrentMode;
            IsVehicleModeActive = active;
            var current = CurrentMode;

            if (previous == current)
                return;

            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;

            MenuVisibilityEvent?.Invoke(false);
            InputModeSwitchEvent?.Invoke(previous, current);
        }

        private void SetDeadModeActive(bool active)
        {
            if (active == IsDeadModeActive)
                return;

            var previous = CurrentMode;
            IsDeadModeActive = active;
            var current = CurrentMode;

            if (previous == current)
                return;

            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;

            MenuVisibilityEvent?.Invoke(false);
            InputModeSwitchEvent?.Invoke(previous, current);
        }

        /// <summary>
        /// Acts only on the canceled phase, when the action is released, and ignores everything
        /// while the menu is open. The action is matched by its name string.
        /// </summary>
        private void OnInput(InputAction.CallbackContext context)
        {
            if (!context.canceled || IsMenuModeActive)
                return;

            if (context.action.name == "ToggleBuildMode") {
                OnInputModeToggle();
            }
        }

        /// <summary>
        /// The chosen mode is flipped and the other one is forced off, so at most one of build or
        /// terraform stays on.
        /// </summary>
        private void OnInputModeToggle()
        {
            switch (SecondaryInputMode) {
                case InputMode.Build:
                    SetBuildModeActive(!IsBuildModeActive);
                    SetTerraformModeActive(false);
                    break;
                case InputMode.Terraform:
                    SetBuildModeActive(false);
                    SetTerraformModeActive(!IsTerraformModeActive);
                    break;
                default:
                    SetBuildModeActive(false);
                    SetTerraformModeActive(false);
                    break;
            }
        }

        /// <summary>
        /// Returns the display text of the action's first binding only, without interaction names.
        /// It returns an empty string when the action name is unknown or has no bindings.
        /// </summary>
        public string GetActionKey(string actionName)
        {
            var input = GameManager.Instance.UnityPlayerInput;

            var action = input.actions.FindAction(actionName);
            if (action == null)
                return string.Empty;

            var bindings = action.bindings.ToArray();

            if (bindings == null || bindings.Length == 0)
                return string.Empty;

            return bindings[0].ToDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions);
        }

        private void OnToggleWeaponSecondaryMode(WeaponItem item, WeaponSecondaryMode mode, bool onFlag)
        {
            // Weapons of entities other than the player are ignored.
            if (!item.IsPlayer)
                return;

            // Turning the secondary mode off clears the stored mode and then runs the toggle,
            // which switches build and terraform off.
            if (!onFlag) {
                SecondaryInputMode = InputMode.None;
                OnInputModeToggle();
                return;
            }

            // Turning it on only records the mode; build or terraform becomes active on the next
            // ToggleBuildMode release. Other WeaponSecondaryMode values leave the stored mode
            // unchanged.
            switch (mode) {
                case WeaponSecondaryMode.Build:
                    SecondaryInputMode = InputMode.Build;
                    break;
                case WeaponSecondaryMode.Terraform:
                    SecondaryInputMode = InputMode.Terraform;
                    break;
            }
        }

        public bool Initialize()
        {
            Systems.UnityPlayerInput.onActionTriggered += OnInput;

            // Going from Game to Menu makes the cursor visible and fires both events for any
            // handlers already attached.
            SetMenuModeActive(true);

            return true;
        }

        public void PostInitialize()
        {
            Systems.Items.Events.OnWeaponSecondaryModeToggledEvent += OnToggleWeaponSecondaryMode;
        }

        public bool Shutdown()
        {
            Systems.UnityPlayerInput.onActionTriggered -= OnInput;
            Systems.Items.Events.OnWeaponSecondaryModeToggledEvent -= OnToggleWeaponSecondaryMode;

            return true;
        }
    }
}
