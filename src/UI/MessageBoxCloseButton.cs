/*
 * A button that, after the base click handling, destroys the GameObject of the nearest MessageBox
 * found on itself or its ancestors.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    /**
     * Closes the message box this button belongs to.
     */
    [Serializable]
    public sealed class MessageBoxCloseButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // If no MessageBox is found, the click does nothing beyond the base handling.
            GameObject messageBoxObject = gameObject.GetComponentInParent<MessageBox>()?.gameObject;
            
            if (messageBoxObject != null)
            {
                UnityEngine.Object.Destroy(messageBoxObject);
            }
        }
    }
}
