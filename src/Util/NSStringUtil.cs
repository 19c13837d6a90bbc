/*
 * Builds attributed strings for display. One method applies a given font to every case-insensitive
 * occurrence of a search term. The other centres a whole string and bolds a chosen range.
 */
using System;

using AppKit;
using CoreText;
using Foundation;

namespace Util
{
	public static class NSStringUtil
	{
		public static NSAttributedString highlightedString(string fromString, string searchTerm, NSFont font)
		{
			NSMutableAttributedString newString = new NSMutableAttributedString(fromString);
			// A null or empty term returns the text unstyled, which also keeps the loop below from
			// matching an empty term at the same index forever.
			if (string.IsNullOrEmpty(searchTerm))
			{
				return newString;
			}

			int startIndex = 0;

			while (true)
			{
				// Both strings are lowered, so "Disk" matches "disk". The search resumes after the
				// end of each match, so in "aaaa" the term "aa" is styled at 0 and 2, never
				// overlapping.
				int rangeOfSearchTerm = fromString.ToLower().IndexOf(searchTerm.ToLower(), startIndex);
				if (rangeOfSearchTerm < 0)
				{
					break;
				}

				newString.AddAttributes(
					new CTStringAttributes()
					{
						Font = new CTFont(font.FontName, font.PointSize),
					}, new NSRange(rangeOfSearchTerm, searchTerm.Length)
				);

				startIndex = rangeOfSearchTerm + searchTerm.Length;
			}

			return newString;
		}

		public static NSAttributedString FormatTitleString(string text, NSFont font, Int32 start, Int32 end)
		{
			// The second NSRange argument is a length, so start 4 and end 3 bold characters 4 to
			// 6.
			NSRange boldRange = new NSRange(start, end);
			NSRange wholeThing = new NSRange(0, text.Length);
			CTFont boldFont = new CTFont(font.FamilyName, font.PointSize);

			// The bold face is derived from the font's family name by requesting the bold symbolic
			// trait at the same point size.
			CTStringAttributes boldAttribute = new CTStringAttributes
			{
				Font = boldFont.WithSymbolicTraits(font.PointSize, CTFontSymbolicTraits.Bold, CTFontSymbolicTraits.Bold)
			};

			NSStringAttributes centreAttribute = new NSStringAttributes() { ParagraphStyle = new NSMutableParagraphStyle() { Alignment = NSTextAlignment.Center } };
			NSMutableAttributedString myAttributedString = new NSMutableAttributedString(text);
			// BeginEditing and EndEditing group the centring and bolding into one batch of
			// changes.
			myAttributedString.BeginEditing();
			myAttributedString.AddAttributes(centreAttribute, wholeThing);
			myAttributedString.AddAttributes(boldAttribute, boldRange);
			myAttributedString.EndEditing();

			return myAttributedString;
		}
	}
}
