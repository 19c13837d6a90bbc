/*
 * Converts an AttributedString into an AppKit NSAttributedString by appending one styled run per
 * non-empty span, in list order. Each run gets a font chosen by the span's style, at the span's
 * size or else the base font's size. It also gets the span's color when one is set, and its own
 * mutable copy of the default paragraph style carrying the requested alignment.
 */
using Foundation;
using System;
using AppKit;
using Utilizr;

namespace Util
{
    public static class StringExtensions
    {
        public static NSAttributedString ToAttributedString(this AttributedString s, NSFont baseFont, NSTextAlignment alignment = NSTextAlignment.Left)
        {
            var toReturn = new NSMutableAttributedString();

            foreach (var span in s.Components)
            {
                // Null or empty spans are skipped entirely, so they contribute no characters and
                // no attributes.
                if (StringEx.IsNullOrEmpty(span.Content))
                    continue;

                var size = (float)baseFont.PointSize;

                // An explicit span size wins: with a 13pt base font and a span size of 18, the run
                // is set at 18pt.
                if (span.Size != null)
                    size = span.Size.Value;

                Style.Color color = span.Color;

                // The default paragraph style cannot be changed, so a mutable copy is taken to set
                // the alignment for this run.
                var paragraphStyle = NSParagraphStyle.DefaultParagraphStyle.MutableCopy() as NSMutableParagraphStyle;
                paragraphStyle.Alignment = alignment;

                switch (span.Style)
                {
                    case AttributedSpan.SpanStyle.Bold:
                        // When the span has no color, a null foreground color is passed, leaving
                        // the text in the default color.
                        toReturn.Append(new NSAttributedString(span.Content, NSFont.BoldSystemFontOfSize(size), foregroundColor: color != null ? color.ToNSColor() : null, paragraphStyle: paragraphStyle));
                        break;
                    case AttributedSpan.SpanStyle.Italic:
                        // Italic is built from the system font's descriptor with the italic trait
                        // added, then re-created at the chosen size.
                        toReturn.Append(new NSAttributedString(span.Content, NSFont.FromDescription(NSFont.SystemFontOfSize(size).FontDescriptor.FontDescriptorWithSymbolicTraits(NSFontSymbolicTraits.ItalicTrait), size), foregroundColor: color != null ? color.ToNSColor() : null, paragraphStyle: paragraphStyle));
                        break;
                    case AttributedSpan.SpanStyle.Normal:
                        toReturn.Append(new NSAttributedString(span.Content, NSFont.SystemFontOfSize(size), foregroundColor: color != null ? color.ToNSColor() : null, paragraphStyle: paragraphStyle));

                        break;
                    case AttributedSpan.SpanStyle.Underline:
                        // Underline is the only style that keeps the base font's own face, taken
                        // from its descriptor at the chosen size, and it adds a single underline.
                        toReturn.Append(new NSAttributedString(span.Content, NSFont.FromDescription(baseFont.FontDescriptor, size), foregroundColor: color != null ? color.ToNSColor() : null, underlineStyle: NSUnderlineStyle.Single, paragraphStyle: paragraphStyle));
                        break;
                    case AttributedSpan.SpanStyle.Light:
                        // The light system weight is used only on El Capitan or later; older
                        // systems get the regular system font.
                        if (VersionHelper.IsElCapitanOrHigher())
                        {
                            toReturn.Append(new NSAttributedString(span.Content, NSFont.SystemFontOfSize(size, NSFontWeight.Light), foregroundColor: color != null ? color.ToNSColor() : null, paragraphStyle: paragraphStyle));
                        }
                        else
                        {
                            toReturn.Append(new NSAttributedString(span.Content, NSFont.SystemFontOfSize(size), foregroundColor: color != null ? color.ToNSColor() : null, paragraphStyle: paragraphStyle));
                        }

                        break;
                }
            }

            return toReturn;
        }
    }
}
