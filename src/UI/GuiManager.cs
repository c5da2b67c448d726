/*
 * A single shared manager routes player input actions to the GUI and tracks which GUI objects sit
 * under the pointer. Initialize subscribes OnInput to the Unity player input, and nothing here
 * reacts to input until that call. A "Point" action rebuilds the under-mouse list from an
 * EventSystem raycast. A "CloseMenu" release closes the top screen, and any other released action
 * is looked up as a screen hotkey. The getters read only the list built by the last "Point"
 * action, so between pointer actions they see stale hits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using IXNOREN.Input;


namespace IXNOREN.UI
{
    public sealed class GuiManager : ISystemManager
    {
        /// <summary>
        /// Created when the type initializes; the rest of the GUI reaches the sub-managers through
        /// this one instance.
        /// </summary>
        public static readonly GuiManager Instance = new GuiManager();

        public GuiEvents Events { get; } = new GuiEvents();
        public ScreenManager Screens { get; } = new ScreenManager();
        public LayerManager Layers { get; } = new LayerManager();
        public ViewManager Views { get; } = new ViewManager();
        /// <summary>
        /// Cleared and refilled on each "Point" action. It holds only raycast hits carrying an
        /// IGuiScreen or IGuiElement, in the order RaycastAll returned them.
        /// </summary>
        List<GuiMouseInfo> UnderMouseInfo { get; } = new List<GuiMouseInfo>();

        public bool IsReady => true;
        public bool IsHudReady { get; set; }

        public GameObject Root { get; set; }
        public HudController Hud { get; set; }

        public Transform PlayerCombatTarget { get; set; }

        DragDropListener DragDropListener { get; set; }


        // -----------------------------------------------------------------------------------
        // METHODS

        public GuiMouseInfo GetFirstUnderMouse()
        {
            // Index 0 is the first recorded hit; when nothing is under the pointer, the result is
            // null.
            return GetUnderMouse(0);
        }

        public List<GuiMouseInfo> GetAllUnderMouse()
        {
            // Returns a copy, so callers can keep or change it while the next "Point" action
            // clears the shared list.
            return new List<GuiMouseInfo>(UnderMouseInfo);
        }

        public GuiMouseInfo GetUnderMouse(int index)
        {
            // An empty list or an index past the end gives null instead of throwing.
            if (index >= UnderMouseInfo.Count)
            {
                return null;
            }
            return UnderMouseInfo[index];
        }

        public bool IsUnderMouse(GameObject go)
        {
            for (int i = 0; i < UnderMouseInfo.Count; i++)
            {
                // Compares with the hits recorded by the last "Point" action, not with a fresh
                // raycast.
                if (UnderMouseInfo[i].GameObject == go)
                {
                    return true;
                }
            }
            return false;
        }

        public Canvas FindCanvas()
        {
            // Searches the scene on every call. With several canvases, it returns whichever one
            // Unity finds first.
            return UnityEngine.Object.FindObjectOfType<Canvas>();
        }


        // -----------------------------------------------------------------------------------
        // LIFECYCLE

        public bool Initialize()
        {
            // Input handling depends on this subscription, so Initialize must run before the GUI
            // responds to any action.
            GameManager.Instance.UnityPlayerInput.onActionTriggered += OnInput;
            DragDropListener = new DragDropListener(this);
            return true;
        }

        public void PostInitialize()
        {
        }

        public bool Shutdown()
        {
            return true;
        }


        // -----------------------------------------------------------------------------------
        // EVENTS

        private void OnInput(InputAction.CallbackContext context)
        {
            // The action names must match the input asset's names exactly, because the switch on
            // strings is case-sensitive.
            switch (context.action.name)
            {
                case "Point":
                    DetermineWhatIsUnderMouse();
                    break;

                case "CloseMenu":
                    HandleCloseMenu(context);
                    break;

                default:
                    // Every unlisted action goes to the hotkey lookup, so any action name can open
                    // a screen whose Hotkey matches it.
                    HandleOpenScreenViaHotkey(context);
                    break;
            }
        }
        
        private void HandleCloseMenu(InputAction.CallbackContext context)
        {
            // Reacts only to the canceled phase, which is the release, so one press-and-release
            // closes one screen.
            if (!context.canceled)
            {
                return;
            }

            // If there's a screen but it's "dead", don't request it close since it's probably in a limbo state as it waits to "open" again.
            if (string.Equals(Screens.TopScreen?.Id, "PauseMenu") && ((GuiScreenBehaviour)Screens.TopScreen).TimeAlive <= 0)
            {
                return;
            }

            // Close() closes "Tooltips" first and then the top screen; with an empty stack it does
            // nothing and returns true.
            Screens.Close();
        }

        private void HandleOpenScreenViaHotkey(InputAction.CallbackContext context)
        {
            if (!context.canceled)
            {
                return;
            }

            // While input is in Dead mode, no hotkey opens or closes a screen.
            if (GameManager.Instance.Input.CurrentMode == InputMode.Dead)
            {
                return;
            }

            // Handle "Open Screen via Hotkey"
            IGuiScreen screen = Screens.GetScreenTiedToHotkey(context.action.name);
            // Actions with no screen tied to them end here.
            if (screen == null)
            {
                return;
            }

            // Pressing the hotkey of an open screen closes it only when it is on top; if it is
            // buried under another screen, it stays open and nothing happens.
            if (Screens.IsOpen(screen.Id))
            {
                if (string.Equals(screen.Id, Screens.TopScreen?.Id))
                {
                    Screens.Close(screen.Id);
                }
            }
            else
            {
                // We don't want to allow the close menu button to open the menu screen
                if (string.Equals(screen.Id, "PauseMenu"))
                {
                    // The pause menu opens only when no screen is open, so its hotkey can't stack
                    // it over another screen.
                    if (Screens.TopScreen == null)
                        Screens.Open(screen.Id);
                }
                else
                {
                    Screens.Open(screen.Id);
                }
            }
        }

        void DetermineWhatIsUnderMouse()
        {
            // Cleared before the raycast so that a miss leaves an empty list instead of the last
            // frame's hits.
            UnderMouseInfo.Clear();

            List<RaycastResult> raycasts = RaycastIntoCanvas();
            if (raycasts == null || raycasts.Count == 0)
            {
                return;
            }

            foreach (RaycastResult raycast in raycasts)
            {
                IGuiScreen screen = raycast.gameObject.GetComponent<IGuiScreen>();
                IGuiElement element = raycast.gameObject.GetComponent<IGuiElement>();

                // Takes the drag-drop role from the screen first, then from the element; it is
                // null when neither implements IDragonDrop.
                IDragonDrop dragDrop = screen as IDragonDrop ?? element as IDragonDrop;

                // Hits with neither GUI component are not recorded, so plain graphics never appear
                // in the under-mouse list.
                if (screen == null && element == null)
                {
                    continue;
                }

                UnderMouseInfo.Add(new GuiMouseInfo
                {
                    GameObject = raycast.gameObject,
                    Screen = screen,
                    Element = element,
                    DragDrop = dragDrop
                });
            }
        }

        List<RaycastResult> RaycastIntoCanvas()
        {
            PointerEventData eventData =
                new PointerEventData(EventSystem.current);
            eventData.pointerId = -1; // Outside the 0-based id range used by touch or click events
            // Uses the game input's stored mouse position rather than reading it from the action
            // context.
            eventData.position = GameManager.Instance.Input.MousePosition;

            List<RaycastResult> raycasts = new List<RaycastResult>();
            // RaycastAll fills the list from every raycaster known to the current EventSystem.
            EventSystem.current.RaycastAll(eventData, raycasts);

            return raycasts;
        }
    }
}
