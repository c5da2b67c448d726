using System.Collections.Generic;
using IXNOREN.Input;
using IXNOREN.SaveLoad;
using IXNOREN.UI;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Screens opened and closed through their hotkeys, CloseMenu and the menu buttons.
    /// </summary>
    public sealed class GuiTests : EngineTest
    {
        private sealed class ToolScreen : GuiScreenBehaviour
        {
            public int Focused;
            public override string Id => "CoreToolScreen";
            public override InputMode InputOverride => InputMode.Menu;
            public override string Hotkey => PlayerInputActionMap.CopyBuildable;
            public override void OnGainFocus() => Focused++;
        }

        private sealed class MapScreen : GuiScreenBehaviour
        {
            public override string Id => "CoreMapScreen";
            public override InputMode InputOverride => InputMode.Menu;
            public override string Hotkey => PlayerInputActionMap.CancelDrag;
        }

        private static ScreenManager Screens => GuiManager.Instance.Screens;

        [Fact]
        public void HotkeyOpensAndClosesItsScreenAndCloseMenuClosesIt()
        {
            GameManager game = StartGame();
            game.Input.SetMenuModeActive(false);
            ToolScreen screen = AddScreen<ToolScreen>();

            Command("press CopyBuildable");
            Assert.False(screen.gameObject.activeSelf);
            Command("release CopyBuildable");
            Assert.True(screen.gameObject.activeSelf);
            Assert.Same(screen, Screens.TopScreen);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);

            Tap("CopyBuildable");
            Assert.False(screen.gameObject.activeSelf);
            Assert.Null(Screens.TopScreen);
            Assert.Equal(InputMode.Game, game.Input.CurrentMode);

            Tap("CopyBuildable");
            Tap("CloseMenu");
            Assert.False(Screens.IsOpen(screen.Id));
            Assert.False(screen.gameObject.activeSelf);
        }

        [Fact]
        public void HotkeyClosesOnlyTheTopScreenAndClosingRefocusesTheOneBelow()
        {
            GameManager game = StartGame();
            ToolScreen tool = AddScreen<ToolScreen>();
            MapScreen map = AddScreen<MapScreen>();
            Tap("CopyBuildable");
            Tap("CancelDrag");

            Tap("CopyBuildable");
            Assert.True(tool.gameObject.activeSelf);
            Assert.Same(map, Screens.TopScreen);
            Assert.Equal(1, tool.Focused);

            Tap("CloseMenu");
            Assert.False(map.gameObject.activeSelf);
            Assert.Same(tool, Screens.TopScreen);
            Assert.Equal(2, tool.Focused);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);
        }

        [Fact]
        public void HotkeysOpenNothingWhenDeadAndPauseOpensOnlyOverNoScreen()
        {
            GameManager game = StartGame();
            ToolScreen tool = AddScreen<ToolScreen>();
            PauseMenuScreen pause = AddScreen<PauseMenuScreen>();

            game.Input.SetMenuModeActive(false);
            game.Input.SetModeActive(InputMode.Dead, true);
            Tap("CopyBuildable");
            Assert.False(tool.gameObject.activeSelf);
            game.Input.SetModeActive(InputMode.Dead, false);

            Tap("CopyBuildable");
            Tap("Pause");
            Assert.False(pause.gameObject.activeSelf);
            Tap("CloseMenu");

            // A pause menu that has not lived a frame yet is not closed.
            Action("Pause").Press();
            Action("Pause").Release();
            Action("CloseMenu").Press();
            Action("CloseMenu").Release();
            Assert.True(Screens.IsOpen("PauseMenu"));
            EngineLoop.RunFrame();
            Tap("CloseMenu");
            Assert.False(Screens.IsOpen("PauseMenu"));
        }

        [Fact]
        public void GameMenuScreenClosesTheOtherScreensAndPausesWhileOpen()
        {
            GameManager game = StartGame();
            ToolScreen tool = AddScreen<ToolScreen>();
            InventoryScreen inventory = AddScreen<InventoryScreen>();
            Tap("CopyBuildable");

            Tap("OpenInventory");
            Assert.False(tool.gameObject.activeSelf);
            Assert.Same(inventory, Screens.TopScreen);
            Assert.True(game.Paused);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);

            Tap("OpenInventory");
            Assert.False(game.Paused);
            Assert.Equal(InputMode.Game, game.Input.CurrentMode);
        }

        [Fact]
        public void TitleScreenQuitEndsTheGameWithoutSaving()
        {
            GameManager game = StartGame();
            AddButton<TitleScreenQuitButton>("Quit");
            var saves = new List<SaveAction>();
            game.Saves.Events.SaveTriggeredEvent += saves.Add;
            EngineLoop.RunFrame();

            Command("click Quit");

            Assert.False(EngineLoop.IsRunning);
            Assert.False(game.IsQuitting);
            Assert.Empty(saves);
        }
    }
}
