/*
 * Holds one run of text with an optional style, point size and color, which
 * StringExtensions.ToAttributedString reads to pick a font and foreground color. Content, Style
 * and Size are fixed once constructed, while Color can also be set later.
 */
namespace Util
{
    public class AttributedSpan
    {
        public enum SpanStyle
        {
            Normal,
            Light,
            Bold,
            Underline,
            Italic,
        }

        /// <summary>
        /// Null means the renderer uses the base font's point size instead.
        /// </summary>
        public float? Size { get; private set; }
        public string Content { get; private set; }
        public SpanStyle Style { get; private set; }
        public Style.Color Color { get; set; }
        public AttributedSpan(string content, SpanStyle style = SpanStyle.Normal, float? size = null)
        {
            this.Content = content;
            this.Style = style;
            this.Size = size;
        }

        public AttributedSpan(string content, Style.Color color, SpanStyle style = SpanStyle.Normal, float? size = null) : this (content, style, size)
        {
            this.Color = color;
        }

        public override string ToString()
        {
            return Content;
        }
    }
}
