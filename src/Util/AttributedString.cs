/*
 * Collects AttributedSpan runs in order so they can be rendered together by ToAttributedString.
 * ToString joins every span's Content with no separator and drops all styling.
 */
using Foundation;
using AppKit;
using System.Collections.Generic;
using System;
using System.Linq;
using Utilizr;

namespace Util
{
    public class AttributedString
    {
        public List<AttributedSpan> Components { get; } = new List<AttributedSpan>();

        public AttributedString(params AttributedSpan[] components)
        {
            // Calling this with no arguments leaves Components empty.
            Components.AddRange(components);
        }

        public AttributedString(string s)
        {
            Components.Add(new AttributedSpan(s));
        }

        public override string ToString()
        {
            return String.Join(String.Empty, Components);
        }
    }
}
