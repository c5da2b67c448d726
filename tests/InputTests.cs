using System.Collections.Generic;
using IXNOREN.Input;
using IXNOREN.UI;
using static IXNOREN.Tests.GameContent;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Input modes and the handlers that hear the player's input actions.
    /// </summary>
    public sealed class InputTests : EngineTest
    {
        private readonly List<(InputMode, InputMode)> Switches = new List<(InputMode, InputMode)>();
        private readonly List<bool> MenuVisibility = new List<bool>();

        private InputManager StartInput()
        {
            InputManager input = StartGame().Input;
            input.InputModeSwitchEvent += (from, to) => Switches.Add((from, to));
            input.MenuVisibilityEvent += MenuVisibility.Add;
            return input;
        }

        [Fact]
        public void ReleasingToggleBuildModeLeavesBuildModeForGame()
        {
            InputManager input = StartInput();
            Assert.Equal(InputMode.Menu, input.CurrentMode);
            input.SetMenuModeActive(false);
            input.SetModeActive(InputMode.Build, true);
            Switches.Clear();
            MenuVisibility.Clear();

            Command("press ToggleBuildMode");
            Assert.Equal(InputMode.Build, input.CurrentMode);
            Command("release ToggleBuildMode");

            Assert.Equal(InputMode.Game, input.CurrentMode);
            Assert.Equal(new[] { (InputMode.Build, InputMode.Game) }, Switches);
            Assert.Equal(new[] { false }, MenuVisibility);
        }

        [Fact]
        public void HigherModesHideLowerFlagsAndTheMenuBlocksTheToggle()
        {
            InputManager input = StartInput();

            input.SetModeActive(InputMode.Dead, true);
            input.SetModeActive(InputMode.Build, true);
            Tap("ToggleBuildMode");
            Assert.Equal(InputMode.Menu, input.CurrentMode);
            Assert.True(input.IsBuildModeActive);
            Assert.Empty(Switches);

            input.SetMenuModeActive(false);
            Assert.Equal(InputMode.Dead, input.CurrentMode);
            Assert.False(Cursor.visible);
            input.SetModeActive(InputMode.Dead, false);
            input.SetModeActive(InputMode.Game, true);
            Assert.Equal(InputMode.Build, input.CurrentMode);
            Assert.Equal(new[] { (InputMode.Menu, InputMode.Dead), (InputMode.Dead, InputMode.Build) }, Switches);
            Assert.Equal(new[] { false, false }, MenuVisibility);
        }

        [Fact]
        public void DevDisplayTogglesItsPanelWhenToggleDevDisplayIsReleased()
        {
            StartGame();
            var display = new GameObject("DevDisplay").AddComponent<DevDisplay>();
            display.DisplayPanel = new GameObject("Panel");
            display.DisplayPanel.SetActive(false);
            EngineLoop.RunFrame();

            Command("press ToggleDevDisplay");
            Assert.False(display.DisplayPanel.activeSelf);
            Command("release ToggleDevDisplay");
            Assert.True(display.DisplayPanel.activeSelf);
            Tap("ToggleDevDisplay");
            Assert.False(display.DisplayPanel.activeSelf);
        }
    }
}
