/*
 * A veil arrow button that, after the base click handling, sends its ScreenVeilController to the
 * previous or the next menu screen.
 */
using IXNOREN.UI;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    public sealed class ScreenVeilButtonController : ButtonController
    {
        // --------------------------------------------------------------------------------------------------------------------
        // INSPECTOR

        public ScreenVeilController ScreenVeil;
        /// <summary>
        /// When true, a click goes to the previous screen; otherwise it goes to the next one.
        /// </summary>
        public bool IsPreviousButton;

        // --------------------------------------------------------------------------------------------------------------------
        // METHODS

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            if (IsPreviousButton)
            {
                ScreenVeil.ToPreviousScreen();
            }
            else
            {
                ScreenVeil.ToNextScreen();
            }
        }
    }
}
