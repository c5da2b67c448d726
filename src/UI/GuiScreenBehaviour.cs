using UnityEngine;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    /// <summary>
    /// A GUI screen component that registers with the screen manager. Its GameObject is shown while
    /// the screen is open and hidden once it closes.
    /// </summary>
    public abstract class GuiScreenBehaviour : GuiBehaviour, IGuiScreen
    {
        public GuiScreenBehaviour()
        {
            // Registers during construction, as layers do, so screens that start hidden can still
            // be opened; a later screen with the same id replaces the earlier one.
            GuiManager.Instance.Screens.Register(this);
        }

        public abstract string Id { get; }

        public abstract InputMode InputOverride { get; }

        public abstract string Hotkey { get; }

        /// <summary>
        /// Seconds the screen has been open. It is 0 on the frame it opens and while it is closed.
        /// </summary>
        public float TimeAlive { get; private set; }

        protected virtual void Update()
        {
            TimeAlive += Time.deltaTime;
        }

        public virtual void OnOpen()
        {
            TimeAlive = 0f;
            gameObject.SetActive(true);
        }

        public virtual void OnClose()
        {
            TimeAlive = 0f;
            gameObject.SetActive(false);
        }

        public virtual void OnGainFocus()
        {
        }

        public virtual void OnLoseFocus()
        {
        }
    }
}
