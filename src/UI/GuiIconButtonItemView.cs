/*
 * Shows the item stack count of the sibling button's resource as text. The text is left blank for
 * non-item resources, missing items or counts of 1 or less, and the component removes itself once
 * the button is gone.
 */
using UnityEngine;

namespace IXNOREN.UI
{
    public class GuiIconButtonItemView : IXNORENBehaviour
    {
        public TMPro.TextMeshProUGUI Text;
        private GuiIconButton Button;

        private void Start()
        {
            Button = GetComponent<GuiIconButton>();
        }

        private void FixedUpdate()
        {
            // Unity's overloaded null check also treats a destroyed button as null.
            if (Button == null)
            {
                Destroy(this);
                return;
            }
            if (!(Button.GuiView?.Resource is ItemGuiResource itemResource) || itemResource.Item == null || itemResource.Item.Count <= 1)
            {
                Text.text = string.Empty;
                return;
            }

            Text.text = string.Format("{0}", itemResource.Item.Count);
        }
    }
}
