/*
 * Keeps the registered screens under lowercase ids, plus a stack of open screen ids whose last
 * entry is the top. Open calls OnOpen only on a screen's first opening, then moves focus to it,
 * pushes it to the top and applies its input override. Close removes a screen from the stack; if
 * that screen had focus, focus passes to the new top. Close then calls OnClose and re-applies the
 * top screen's override, or leaves menu mode when there is none. Lookups by id ignore case, but
 * the stack holds ids as the screens report them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    public sealed class ScreenManager
    {
        /// <summary>
        /// Keys are lowercase ids; the values keep their own Id casing.
        /// </summary>
        ConcurrentDictionary<string, IGuiScreen> Screens { get; set; } = new ConcurrentDictionary<string, IGuiScreen>();
        /// <summary>
        /// Ordered from bottom to top, and an id appears at most once.
        /// </summary>
        List<string> OpenScreenStack { get; set; } = new List<string>();
        public IGuiScreen Focus { get; private set; }
        public IGuiScreen TopScreen => PeekStack();

        public void Register(IGuiScreen screen)
        {
            // Lowercasing lets Get, Open and Close find the screen in any casing. Registering the
            // same id again replaces the earlier screen.
            Screens[screen.Id.ToLower()] = screen;
        }

        public IGuiScreen Get(string id)
        {
            // Lowercased before the empty check, so both null and "" give null.
            id = id?.ToLower();
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (Screens.TryGetValue(id, out IGuiScreen value))
            {
                return value;
            }

            return null;
        }

        public IGuiScreen GetScreenTiedToHotkey(string hotkey)
        {
            foreach (KeyValuePair<string, IGuiScreen> item in Screens)
            {
                // Dictionary order decides which screen wins when two screens share a hotkey.
                if (String.Equals(hotkey, item.Value.Hotkey, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Value;
                }
            }

            return null;
        }

        public bool IsOpen(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            // The match is exact against the stored ids, so this check is case-sensitive, unlike
            // Get.
            return OpenScreenStack.Contains(id);
        }

        public IGuiScreen Open(string id)
        {
            IGuiScreen screen = Get(id);
            if (screen == null)
            {
                return null;
            }

            // A screen that is already open skips OnOpen, and reopening it only refocuses it and
            // moves it to the top.
            if (!OpenScreenStack.Contains(screen.Id))
            {
                screen.OnOpen();
            }

            SetFocusAndPush(screen);
            SetInputOverride(screen);

            return screen;
        }

        public IGuiScreen PeekStack()
        {
            if (OpenScreenStack.Count > 0)
            {
                string top = OpenScreenStack[OpenScreenStack.Count - 1];
                // Get lowercases the stack id before looking it up.
                return Get(top);
            }

            return null;
        }

        public IGuiScreen CloseAllAndOpen(string id)
        {
            CloseAll();
            return Open(id);
        }

        public bool Close(string id)
        {
            IGuiScreen screen = Get(id);
            if (screen == null)
            {
                return false;
            }

            // A registered screen that isn't open returns false and triggers no callbacks.
            if (!OpenScreenStack.Contains(screen.Id))
            {
                return false;
            }

            RemoveFromStack(screen.Id);
            // Read after the removal, so this is the screen that was just below.
            IGuiScreen top = PeekStack();

            // Focus changes only when the closed screen held it; closing a screen without focus
            // leaves focus where it was.
            if (Focus == screen)
            {
                Focus.OnLoseFocus();
                Focus = top;
                Focus?.OnGainFocus();
            }

            screen.OnClose();

            // When the new top has no override or the stack is empty, menu mode is switched off.
            if (!SetInputOverride(top))
            {
                GameManager.Instance.Input.SetMenuModeActive(false);
            }

            return true;
        }

        private bool SetInputOverride(IGuiScreen screen)
        {
            // An InputOverride of 0 counts as no override.
            if (screen == null || screen.InputOverride == 0)
            {
                return false;
            }

            if (screen.InputOverride == InputMode.Menu)
            {
                GameManager.Instance.Input.SetMenuModeActive(true);
            }
            else
            {
                // For modes other than Menu, menu mode is switched off before the screen's own
                // mode is enabled.
                GameManager.Instance.Input.SetMenuModeActive(false);
                GameManager.Instance.Input.SetModeActive(screen.InputOverride, true);
            }

            return true;
        }

        public bool Close()
        {
            // Tooltips are closed first, so if they were on top, this call also closes the screen
            // beneath them.
            Close("Tooltips");

            IGuiScreen top = PeekStack();
            if (top == null)
            {
                return true;
            }

            return Close(top.Id);
        }

        public bool Toggle(string id)
        {
            IGuiScreen screen = Get(id);
            if (screen == null)
            {
                return false;
            }

            if (OpenScreenStack.Contains(screen.Id))
            {
                return Close(id);
            }

            return Open(id) != null;
        }

        public bool CloseFocusOrTopScreen()
        {
            Close("Tooltips");

            // The focused screen is preferred. When neither a focus nor a top exists, Close(null)
            // finds nothing and returns false.
            string id = Focus?.Id ?? TopScreen?.Id;
            return Close(id);
        }

        public void CloseAll()
        {
            // Walks from the top down, so each Close removes the current last entry and the lower
            // indices stay valid.
            for (int i = OpenScreenStack.Count - 1; i >= 0; i--)
            {
                Close(OpenScreenStack[i]);
            }
        }

        public void CloseAllExcept(string id)
        {
            for (int i = OpenScreenStack.Count - 1; i >= 0; i--)
            {
                string test = OpenScreenStack[i];
                // This comparison is exact and case-sensitive, so id must match the stack's
                // casing.
                if (!string.Equals(test, id))
                {
                    Close(test);
                }
            }
        }

        void SetFocusAndPush(IGuiScreen screen)
        {
            // The old focus is told before the swap; on the first open, Focus is null and the call
            // is skipped.
            Focus?.OnLoseFocus();
            Focus = screen;
            Focus.OnGainFocus();
            PushOnStack(screen.Id);
        }

        void PushOnStack(string id)
        {
            // Removing before adding moves an id that is already present to the top without
            // duplicating it.
            OpenScreenStack.Remove(id);
            OpenScreenStack.Add(id);
        }

        void RemoveFromStack(string id)
        {
            OpenScreenStack.Remove(id);
        }
    }
}
