// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps the text and its attribute runs.
// The AppKit-typed constructor and AddAttributes overloads live on this class in Xamarin.Mac too.
using System;
using System.Collections.Generic;
using AppKit;
using CoreText;

namespace Foundation
{
	[Register ("NSAttributedString", true)]
	public class NSAttributedString : NSObject
	{
		internal string text;
		internal readonly List<(NSRange Range, string Key, NSObject Value)> runs = new List<(NSRange, string, NSObject)> ();

		public NSAttributedString () : this (string.Empty)
		{
		}

		public NSAttributedString (string str)
		{
			text = str ?? throw new ArgumentNullException (nameof (str));
		}

		public NSAttributedString (string str, NSStringAttributes attributes) : this (str)
		{
			AddRuns (attributes, new NSRange (0, text.Length));
		}

		public NSAttributedString (string str, CTStringAttributes attributes) : this (str)
		{
			AddRuns (attributes, new NSRange (0, text.Length));
		}

		public NSAttributedString (string str, NSFont font = null, NSColor foregroundColor = null, NSColor backgroundColor = null,
			NSColor strokeColor = null, NSColor underlineColor = null, NSParagraphStyle paragraphStyle = null,
			NSUnderlineStyle underlineStyle = NSUnderlineStyle.None, NSUnderlineStyle strikethroughStyle = NSUnderlineStyle.None,
			NSColor strikethroughColor = null) : this (str)
		{
			var all = new NSRange (0, text.Length);
			Add ("NSFont", font, all);
			Add ("NSColor", foregroundColor, all);
			Add ("NSBackgroundColor", backgroundColor, all);
			Add ("NSStrokeColor", strokeColor, all);
			Add ("NSUnderlineColor", underlineColor, all);
			Add ("NSParagraphStyle", paragraphStyle, all);
			if (underlineStyle != NSUnderlineStyle.None)
				Add ("NSUnderline", NSNumber.FromInt64 ((long) underlineStyle), all);
			if (strikethroughStyle != NSUnderlineStyle.None)
				Add ("NSStrikethrough", NSNumber.FromInt64 ((long) strikethroughStyle), all);
			Add ("NSStrikethroughColor", strikethroughColor, all);
		}

		public string Value => text;

		public nint Length => text.Length;

		public NSObject GetAttribute (string attribute, nint location, out NSRange effectiveRange)
		{
			for (int i = runs.Count - 1; i >= 0; i--) {
				var r = runs [i];
				if (r.Key == attribute && location >= r.Range.Location && location < r.Range.Location + r.Range.Length) {
					effectiveRange = r.Range;
					return r.Value;
				}
			}
			// Without a match this stub reports an empty range at 0, whereas Foundation reports
			// the span around location where the attribute is absent.
			effectiveRange = new NSRange (0, 0);
			return null;
		}

		protected void Add (string key, NSObject value, NSRange range)
		{
			// A null value is dropped silently and any range is accepted here, whereas Foundation
			// raises an exception for a nil value or a range past the end of the text.
			if (value != null)
				runs.Add ((range, key, value));
		}

		protected void AddRuns (NSStringAttributes attributes, NSRange range)
		{
			if (attributes == null)
				return;
			Add ("NSFont", attributes.Font, range);
			Add ("NSColor", attributes.ForegroundColor, range);
			Add ("NSBackgroundColor", attributes.BackgroundColor, range);
			Add ("NSParagraphStyle", attributes.ParagraphStyle, range);
			if (attributes.UnderlineStyle.HasValue)
				Add ("NSUnderline", NSNumber.FromInt64 ((long) attributes.UnderlineStyle.Value), range);
			Add ("NSLink", attributes.Link, range);
		}

		protected void AddRuns (CTStringAttributes attributes, NSRange range)
		{
			if (attributes?.Font != null)
				Add ("NSFont", attributes.Font, range);
		}

		public override string Description => text;
	}

	[Register ("NSMutableAttributedString", true)]
	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString ()
		{
		}

		public NSMutableAttributedString (string str) : base (str)
		{
		}

		public void Append (NSAttributedString attrString)
		{
			var offset = text.Length;
			foreach (var r in attrString.runs)
				runs.Add ((new NSRange (r.Range.Location + offset, r.Range.Length), r.Key, r.Value));
			text += attrString.text;
		}

		public void AddAttribute (NSString attributeName, NSObject value, NSRange range)
		{
			Add (attributeName, value, range);
		}

		public void AddAttributes (NSStringAttributes attrs, NSRange range)
		{
			AddRuns (attrs, range);
		}

		public void AddAttributes (CTStringAttributes attrs, NSRange range)
		{
			AddRuns (attrs, range);
		}

		public void BeginEditing ()
		{
		}

		public void EndEditing ()
		{
		}
	}
}
