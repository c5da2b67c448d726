/*
 * Cycles through a circular order of game menu screens and draws the veil header for the current
 * one. ToPreviousScreen and ToNextScreen look up the neighbour of CurrentMenuScreen, close every
 * open screen and open that neighbour's id. CurrentMenuScreen changes only in ToScreen, which also
 * redraws the three labels and the dot row. The index helpers search MenuScreenOrder, so its order
 * defines both the previous/next cycle and the dot positions.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    public sealed class ScreenVeilController : IXNORENBehaviour
    {
        // --------------------------------------------------------------------------------------------------------------------
        // INSPECTOR

        public List<GameMenuScreens.GameMenuScreen> MenuScreenOrder = new List<GameMenuScreens.GameMenuScreen>()
        {
            GameMenuScreens.GameMenuScreen.Build,
            GameMenuScreens.GameMenuScreen.Inventory,
            GameMenuScreens.GameMenuScreen.System,
        };

        // --------------------------------------------------------------------------------------------------------------------

        public List<RawImage> ControlDots = new List<RawImage>();

        public TextMeshProUGUI CurrentScreenText;
        public TextMeshProUGUI PreviousScreenText;
        public TextMeshProUGUI NextScreenText;

        public Color ActiveColor = Color.white;
        public Color InactiveColor = new Color(0.4f, 0.4f, 0.5f);

        /// <summary>
        /// Used as the width and the height of each dot's RectTransform sizeDelta.
        /// </summary>
        public int ActiveDotSize = 25;
        public int InactiveDotSize = 20;


        // --------------------------------------------------------------------------------------------------------------------
        // PROPERTIES

        public GameMenuScreens.GameMenuScreen CurrentMenuScreen { get; private set; } 


        // --------------------------------------------------------------------------------------------------------------------
        // METHODS

        public void ToPreviousScreen()
        {
            string screenId = GameMenuScreens.ToScreenId(GetPreviousScreenFrom(CurrentMenuScreen));
            // CloseAllAndOpen leaves the target screen as the only entry on the stack.
            GuiManager.Instance.Screens.CloseAllAndOpen(screenId);
        }

        public void ToNextScreen()
        {
            string screenId = GameMenuScreens.ToScreenId(GetNextScreenFrom(CurrentMenuScreen));
            GuiManager.Instance.Screens.CloseAllAndOpen(screenId);
        }

        public void ToScreen(GameMenuScreens.GameMenuScreen screen)
        {
            // Stored first, because the neighbour lookups and UpdateControlDots below all read
            // CurrentMenuScreen.
            CurrentMenuScreen = screen;

            GameMenuScreens.GameMenuScreen previousMenuScreen = GetPreviousScreenFrom(CurrentMenuScreen);
            GameMenuScreens.GameMenuScreen nextMenuScreen = GetNextScreenFrom(CurrentMenuScreen);

            // Shows the enum member name as the header text.
            CurrentScreenText.text = string.Format("{0}", CurrentMenuScreen);
            CurrentScreenText.color = ActiveColor;

            PreviousScreenText.text = string.Format("{0}", previousMenuScreen);
            PreviousScreenText.color = InactiveColor;

            NextScreenText.text = string.Format("{0}", nextMenuScreen);
            NextScreenText.color = InactiveColor;

            UpdateControlDots();
        }

        GameMenuScreens.GameMenuScreen GetPreviousScreenFrom(GameMenuScreens.GameMenuScreen screen)
        {
            int screenIndex = GetScreenIndex(screen);
            // For the first entry, the raw index is -1; ModCircular with the list length gives the
            // index that is then read.
            int newScreenIndex = MathUtils.ModCircular(screenIndex - 1, MenuScreenOrder.Count);

            return MenuScreenOrder[newScreenIndex];
        }


        GameMenuScreens.GameMenuScreen GetNextScreenFrom(GameMenuScreens.GameMenuScreen screen)
        {
            int screenIndex = GetScreenIndex(screen);
            // For the last entry, the raw index is Count; ModCircular with the list length gives
            // the index that is then read.
            int newScreenIndex = MathUtils.ModCircular(screenIndex + 1, MenuScreenOrder.Count);

            return MenuScreenOrder[newScreenIndex];
        }

        int GetScreenIndex(GameMenuScreens.GameMenuScreen screen)
        {
            for (int i = 0; i < MenuScreenOrder.Count; i++)
            {
                if (screen == MenuScreenOrder[i])
                {
                    return i;
                }
            }

            // A screen that isn't in the list is treated as index 0, so its neighbours and the
            // highlighted dot are those of the first entry.
            return 0;
        }

        void UpdateControlDots()
        {
            int activeScreenIndex = GetScreenIndex(CurrentMenuScreen);
            for (int i = 0; i < ControlDots.Count; i++)
            {
                // Dot i stands for MenuScreenOrder[i]. Extra dots stay inactive, and screens
                // beyond the dot count get no dot.
                UpdateControlDot(ControlDots[i], activeScreenIndex == i);
            }
        }

        void UpdateControlDot(RawImage dot, bool active)
        {
            // Active dots are drawn larger and in ActiveColor; all others are smaller and in
            // InactiveColor.
            dot.rectTransform.sizeDelta = active ?
                new Vector2(ActiveDotSize, ActiveDotSize) :
                new Vector2(InactiveDotSize, InactiveDotSize);

            dot.color = active ?
                ActiveColor :
                InactiveColor;
        }
    }
}
