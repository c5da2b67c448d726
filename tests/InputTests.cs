/*
 * Checks the input manager's mode stack and the dev display through a started game. StartInput
 * wires the mode-switch and menu-visibility events into two lists, which each test reads after
 * driving the manager by its own calls or by the Command and Tap helpers. Only events raised after
 * StartGame returns are recorded.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using IXNOREN.Input;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Input modes and the handlers that hear the player's input actions.
    /// </summary>
    public sealed class InputTests : EngineTest
    {
        /// <summary>
        /// Each (from, to) pair the mode-switch event reports, in order; the tests compare it as a
        /// whole sequence.
        /// </summary>
        private readonly List<(InputMode, InputMode)> Switches = new List<(InputMode, InputMode)>();
        /// <summary>
        /// Each value the menu visibility event reports, in order.
        /// </summary>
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
            // A started game sits in Menu mode, so the menu has to be turned off before Build can
            // become current.
            Assert.Equal(InputMode.Menu, input.CurrentMode);
            input.SetMenuModeActive(false);
            input.SetModeActive(InputMode.Build, true);
            // Clearing here keeps only what the toggle itself raises.
            Switches.Clear();
            MenuVisibility.Clear();

            Command("press ToggleBuildMode");
            // Pressing alone does not leave Build; the switch comes on release.
            Assert.Equal(InputMode.Build, input.CurrentMode);
            Command("release ToggleBuildMode");

            Assert.Equal(InputMode.Game, input.CurrentMode);
            Assert.Equal(new[] { (InputMode.Build, InputMode.Game) }, Switches);
            // The release also raises one menu visibility event, reporting false.
            Assert.Equal(new[] { false }, MenuVisibility);
        }

        [Fact]
        public void HigherModesHideLowerFlagsAndTheMenuBlocksTheToggle()
        {
            InputManager input = StartInput();

            input.SetModeActive(InputMode.Dead, true);
            input.SetModeActive(InputMode.Build, true);
            // The menu outranks every flag, so the toggle while it is up changes nothing: the mode
            // stays Menu, the Build flag stays set and no switch is raised.
            Tap("ToggleBuildMode");
            Assert.Equal(InputMode.Menu, input.CurrentMode);
            Assert.True(input.IsBuildModeActive);
            Assert.Empty(Switches);

            input.SetMenuModeActive(false);
            // With the menu gone the highest set flag wins, here Dead over Build, and the cursor
            // is hidden.
            Assert.Equal(InputMode.Dead, input.CurrentMode);
            Assert.False(Cursor.visible);
            input.SetModeActive(InputMode.Dead, false);
            input.SetModeActive(InputMode.Game, true);
            // Build still outranks Game once Dead is cleared.
            Assert.Equal(InputMode.Build, input.CurrentMode);
            Assert.Equal(new[] { (InputMode.Menu, InputMode.Dead), (InputMode.Dead, InputMode.Build) }, Switches);
            Assert.Equal(new[] { false, false }, MenuVisibility);
        }

        [Fact]
        public void ToggleDevDisplayShowsTheFrameTimePositionZoneRegionAndMovementStateAndHidesThem()
        {
            StartPlay();
            Command("press ToggleDevDisplay");
            // The display appears on release, not on press.
            Assert.DoesNotContain("DevDisplay", Example.Program.ShowScreen());
            Command("release ToggleDevDisplay");
            Command("set Move 0 1");
            Command("frames 60");

            string screen = Example.Program.ShowScreen();
            // 16.67 ms is 1000 / 60, one step per frame at 60 FPS; the frame count is matched as
            // any number.
            Assert.Matches("DevDisplay/Panel/FrameStats: FPS: 60.00 / MS:  16.67 / FC:  [0-9]+", screen);
            // The display refreshes every half second, so it shows where the player ran through.
            Match position = Regex.Match(screen, @"DevDisplay/Panel/PositionStats: Pos: \(256\.00, [0-9.]+, ([0-9.]+)\) / Zon: Plain / Reg: Grassland");
            Assert.True(position.Success);
            // x stays 256.00 because Move 0 1 runs only along z.
            Assert.InRange(float.Parse(position.Groups[1].Value, CultureInfo.InvariantCulture), 257f, Game.PlayerData.Player.transform.position.z);
            Assert.Contains("DevDisplay/Panel/MovementState: Base State:  Running / Arms State:  ArmsIdle", screen);
            Tap("ToggleDevDisplay");
            Assert.DoesNotContain("DevDisplay", Example.Program.ShowScreen());
        }
    }
}
