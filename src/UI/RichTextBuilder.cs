/*
 * Builds rich-text markup by appending tags and text to Content, with each method returning the
 * builder so calls can chain; nothing checks that Begin and End calls pair up.
 */
using TMPro;
using UnityEngine;

namespace IXNOREN.UI
{
    public class RichTextBuilder
    {
        public string Content = string.Empty;

        public RichTextBuilder Text(string text)
        {
            // Appending null leaves Content unchanged, so unset text leaves an empty run between
            // its tags.
            Content += text;
            return this;
        }

        public RichTextBuilder BeginSize(int size)
        {
            Content += $"<size={size}>";
            return this;
        }

        public RichTextBuilder EndSize()
        {
            Content += "</size>";
            return this;
        }

        public RichTextBuilder BeginColor(Color color)
        {
            // ToHtmlStringRGB drops alpha, so Color.red becomes <color=#FF0000> and any
            // transparency is lost.
            Content += "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">";
            return this;
        }

        public RichTextBuilder EndColor()
        {
            Content += "</color>";
            return this;
        }

        public RichTextBuilder BeginBold()
        {
            Content += "<b>";
            return this;
        }

        public RichTextBuilder EndBold()
        {
            Content += "</b>";
            return this;
        }

        public RichTextBuilder BeginItallic()
        {
            Content += "<i>";
            return this;
        }

        public RichTextBuilder EndItallic()
        {
            Content += "</i>";
            return this;
        }

        public RichTextBuilder Newline()
        {
            Content += "\n";
            return this;
        }
    }
}
