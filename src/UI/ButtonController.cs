using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    /// <summary>
    /// Enlarges the text and recolors the text or background while hovered, and reports hover and
    /// click to GuiManager.
    /// </summary>
    public class ButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public enum HoverTarget
        {
            Text,
            Background
        }

        public string ButtonId;                         //Identifier for the button controller.  This can be used by the GUIManager implementation to identify the button or link the button to a secondary element.
        public TextMeshProUGUI Text;                    //Reference to the text element
        public RawImage Background;                     //Reference to the background (may be null if background is not used)
        public HoverTarget Target;                      //Identifies which element to target for hover color change, either the text or background
        /// <summary>
        /// A multiplier: 1.2 makes hovered text 20% larger, for example 20 to 24.
        /// </summary>
        public float HoverSizeModifier = 1.2f;          //The amount in percentage to increase the size of the button when hovering over with the mouse.
        public float HoverSizeTransition = 0.1f;        //The amount of time it takes to transition the font size change.
        public Color HoverColor = Color.white;          //Sets the color of the text/background when the button is hovered over with the mouse.

        protected Color OriginalColor;                  //Cached value of the original target color
        private float OriginalSize;                     //Cached value of the original font size
        private float HoverSize;                        //Cached value of the font size when hovered
        private bool IsMouseOver;                      //Indicates if the mouse is over this button
        private float MouseOverTime;                    //The time at which the mouse over has been fired

        /// <summary>
        /// Overrides must call this base; without it OriginalSize stays 0 and Update sets the font
        /// size to 0.
        /// </summary>
        protected virtual void Start()
        {
            GetOriginalValues();
            HoverSize = OriginalSize * HoverSizeModifier;
        }

        protected virtual void Update()
        {
            // Reset every frame, so any other change to the font size is overwritten; the
            // Background target never scales.
            Text.fontSize = OriginalSize;

            //Update the size of the button if the mouse is over the it.
            if (IsMouseOver && Target == HoverTarget.Text)
            {
                // Unscaled time keeps the animation running while the time scale is 0. Example:
                // size 20, hover size 24, 0.05 s into a 0.1 s transition gives 22.
                Text.fontSize = Mathf.Lerp(OriginalSize, HoverSize, Mathf.Clamp((Time.unscaledTime - MouseOverTime) / HoverSizeTransition, 0f, 1f));
            }
        }

        protected virtual void OnDisable()
        {
            // A button that is enabled again starts at its normal size.
            IsMouseOver = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            IsMouseOver = true;
            MouseOverTime = Time.unscaledTime;

            SetHoverColor(HoverColor);
            GuiManager.Instance.Events.TriggerGuiButtonControllerHoveredEvent (this);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            IsMouseOver = false;

            SetHoverColor(OriginalColor);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Clearing the hover here snaps the size back on click, even with the pointer still
            // over the button.
            IsMouseOver = false;

            SetHoverColor(OriginalColor);

            GuiManager.Instance.Events.TriggerGuiButtonControllerClickedEvent (this);
        }
        private void GetOriginalValues()
        {
            // Text is read in both modes, so it must be set; Background must be set for the
            // Background target.
            switch (Target)
            {
                case HoverTarget.Background:
                    OriginalColor = Background.color;
                    OriginalSize = Text.fontSize;
                    break;

                default:
                    OriginalColor = Text.color;
                    OriginalSize = Text.fontSize;
                    break;
            }
        }

        private void SetHoverColor(Color color)
        {
            switch (Target)
            {
                case HoverTarget.Background:
                    Background.color = color;
                break;

                default:
                    Text.color = color;
                break;
            }
        }
    }
}
