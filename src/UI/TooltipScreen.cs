/*
 * Lays out a four-part tooltip (title, subtitle, body and flavor) next to a focal rectangle.
 * Setters only store values and mark the tooltip dirty. On the next FixedUpdate it rebuilds the
 * rich text, resizes the border and panel heights to fit the text, and tries four placements
 * around the focal rect, keeping the first that fits fully on screen and otherwise forcing lower
 * right. Content must be built before resizing, because the heights come from the text's preferred
 * height, and resizing must come before placement, which reads the panel rect.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    public sealed class TooltipScreen : GuiScreenBehaviour
    {
        public const int Padding        = 5;
        public const int TitleSize      = 16;
        public const int SubtitleSize   = 15;
        public const int BodySize       = 14;
        public const int FlavorSize     = 10;
        public const int BorderWidth    = 10;
        
        public override string Id => "Tooltips";

        public override InputMode InputOverride => InputMode.None;

        public override string Hotkey => null;

        public GameObject Border = null;
        public GameObject Panel = null;
        public Text TooltipText = null;
        public Color TitleColor = Color.white;
        public Color SubtitleColor = Color.white;
        public Color BodyColor = Color.white;
        public Color FlavorColor = Color.grey;

        private string TitleText = null;
        private string SubtitleText = null;
        private string BodyText = null;
        private string FlavorText = null;
        private Rect borderRect = new Rect();
        private Rect panelRect = new Rect();
        private Rect focalRect = new Rect();
        /// <summary>
        /// Starts true, so the first FixedUpdate lays out the tooltip even before any setter is
        /// called.
        /// </summary>
        private bool isDirty = true;

        /// <summary>
        /// Runs on the fixed timestep, so changes appear at the next fixed step, and several setter
        /// calls in between cause only one rebuild.
        /// </summary>
        public void FixedUpdate()
        {
            if(isDirty == false)
            {
                return;
            }

            BuildTooltipContent();
            AdjustTooltipSize();
            AdjustTooltipPosition();
            BringToFront();

            isDirty = false;
        }

        public void SetFocalBounds(Rect rect)
        {
            focalRect = rect;
            isDirty = true;
        }

        public void SetTitle(string text)
        {
            TitleText = text;
            isDirty = true;
        }

        public void SetSubtitle(string text)
        {
            SubtitleText = text;
            isDirty = true;
        }

        public void SetBody(string text)
        {
            BodyText = text;
            isDirty = true;
        }

        public void SetFlavor(string text)
        {
            FlavorText = text;
            isDirty = true;
        }

        private void BuildTooltipContent()
        {
            // Null parts leave only their tags, but the newlines between parts are always written,
            // so blank lines remain.
            TooltipText.text = new RichTextBuilder()
                .BeginSize(TitleSize).BeginBold().BeginColor(TitleColor).Text(TitleText).EndColor().EndBold().EndSize()
                .Newline()
                .BeginSize(SubtitleSize).BeginColor(SubtitleColor).Text(SubtitleText).EndColor().EndSize()
                .Newline().Newline()
                .BeginSize(BodySize).BeginColor(BodyColor).Text(BodyText).EndColor().EndSize()
                .Newline().Newline()
                .BeginSize(FlavorSize).BeginItallic().BeginColor(FlavorColor).Text(FlavorText).EndColor().EndItallic().EndSize()
                .Content;
        }

        private void AdjustTooltipSize()
        {
            RectTransform rt = Border.GetComponent<RectTransform>();
            // With a preferred text height of 80, the border becomes 80 + 10 + 10 = 100 and the
            // panel 90; only heights change, and widths keep their current values.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TooltipText.preferredHeight + (Padding * 2) + BorderWidth);
            borderRect = rt.rect;

            rt = Panel.GetComponent<RectTransform>();
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TooltipText.preferredHeight + (Padding * 2));
            panelRect = rt.rect;
        }

        /// <summary>
        /// Placements are tried in the order upper right, lower right, lower left, upper left; the
        /// || chain stops at the first that fits, and if none fits, lower right is applied anyway.
        /// </summary>
        private void AdjustTooltipPosition()
        {
            // We want the tooltip to be at 45 degrees to the focus object.  Ideally, the bottom
            // right corner of the tooltip will be coincident with this angle.

            bool found = 
                AdjustPositionToUpperRight(false) ||
                AdjustPositionToLowerRight(false) ||
                AdjustPositionToLowerLeft(false)  ||
                AdjustPositionToUpperLeft(false)  ||
                AdjustPositionToLowerRight(true);
        }

        /// <summary>
        /// Treats focalRect's x and y as its top-left corner, with y growing upward, and computes
        /// the tooltip centre. For a focal rect (100, 200, 50, 40) and a 120 by 90 panel, the
        /// centre is (210, 115), so the panel spans x 150 to 270 and y 70 to 160.
        /// </summary>
        private bool AdjustPositionToLowerRight(bool force)
        {
            Vector3 position = new Vector3(focalRect.x, focalRect.y, 0);
            position.x += focalRect.width;
            position.x += panelRect.width * 0.5f;
            position.y -= focalRect.height;
            position.y -= panelRect.height * 0.5f;

            if(force == true || IsValidOffsetRect(position, panelRect))
            {
                var rt = gameObject.GetComponent<RectTransform>();
                rt.SetPositionAndRotation(position, Quaternion.identity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same x as lower right, but the centre sits half a panel above the focal top, so
        /// the panel's bottom edge lies on that top.
        /// </summary>
        private bool AdjustPositionToUpperRight(bool force)
        {
            Vector3 position = new Vector3(focalRect.x, focalRect.y, 0);
            position.x += focalRect.width;
            position.x += panelRect.width * 0.5f;
            position.y += panelRect.height * 0.5f;

            if(force == true || IsValidOffsetRect(position, panelRect))
            {
                var rt = gameObject.GetComponent<RectTransform>();
                rt.SetPositionAndRotation(position, Quaternion.identity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the centre half a panel width left of the focal left edge and half a panel height
        /// below its bottom, so the panel touches that corner.
        /// </summary>
        private bool AdjustPositionToLowerLeft(bool force)
        {
            Vector3 position = new Vector3(focalRect.x, focalRect.y, 0);
            position.x -= panelRect.width * 0.5f;
            position.y -= focalRect.height;
            position.y -= panelRect.height * 0.5f;

            if(force == true || IsValidOffsetRect(position, panelRect))
            {
                var rt = gameObject.GetComponent<RectTransform>();
                rt.SetPositionAndRotation(position, Quaternion.identity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Combines the lower-left x with the upper-right y.
        /// </summary>
        private bool AdjustPositionToUpperLeft(bool force)
        {
            Vector3 position = new Vector3(focalRect.x, focalRect.y, 0);
            position.x -= panelRect.width * 0.5f;
            position.y += panelRect.height * 0.5f;

            if(force == true || IsValidOffsetRect(position, panelRect))
            {
                var rt = gameObject.GetComponent<RectTransform>();
                rt.SetPositionAndRotation(position, Quaternion.identity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the four corners of a rect of the given size centred on position; since the panel
        /// rect is passed, the extra border height is not part of the check.
        /// </summary>
        private bool IsValidOffsetRect(Vector3 position, Rect rect)
        {
            float halfWidth = rect.width * 0.5f;
            float halfHeight = rect.height * 0.5f;

            // Tl, Tr, Br, Bl
            Vector3 p0 = position + new Vector3(-halfWidth,  halfHeight, 0); // Tl
            Vector3 p1 = position + new Vector3( halfWidth,  halfHeight, 0); // Tr
            Vector3 p2 = position + new Vector3( halfWidth, -halfHeight, 0); // Br
            Vector3 p3 = position + new Vector3(-halfWidth, -halfHeight, 0); // Bl

            return IsValidPosition(p0) && IsValidPosition(p1) && IsValidPosition(p2) && IsValidPosition(p3);
        }

        private bool IsValidPosition(Vector3 position)
        {
            // The upper bounds are exclusive: on a 1920-wide screen, a corner at x 1920 fails
            // while one at 1919.9 passes.
            return position.x >= 0 && position.x < Screen.width && position.y >= 0 && position.y < Screen.height;
        }

        private void BringToFront()
        {
        }
    } 
}
