// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSParagraphStyle : NSObject
	{
		/// <summary>
		/// Each read makes a new style; AppKit returns one shared default.
		/// </summary>
		public static NSParagraphStyle DefaultParagraphStyle => new NSParagraphStyle ();
		public virtual NSTextAlignment Alignment { get; set; } = NSTextAlignment.Natural;
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual NSObject MutableCopy () => new NSMutableParagraphStyle { Alignment = Alignment, LineBreakMode = LineBreakMode };
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
	}

	public class NSStringAttributes
	{
		public NSFont Font { get; set; }
		public NSColor ForegroundColor { get; set; }
		public NSColor BackgroundColor { get; set; }
		public NSParagraphStyle ParagraphStyle { get; set; }
		public NSUnderlineStyle? UnderlineStyle { get; set; }
		public NSObject Link { get; set; }
	}

	public static class NSStringAttributeKey
	{
		public static NSString ForegroundColor { get; } = new NSString ("NSColor");
		public static NSString ParagraphStyle { get; } = new NSString ("NSParagraphStyle");
		public static NSString Link { get; } = new NSString ("NSLink");
	}

	// Text is measured roughly from the font size: no glyphs are laid out here.
	public static class NSStringDrawing
	{
		public static CGSize StringSize (this string str, NSStringAttributes attributes)
		{
			var size = (double) (attributes?.Font?.PointSize ?? NSFont.SystemFontSize);
			return new CGSize ((str ?? "").Length * size * 0.55, size * 1.2);
		}

		public static void DrawAtPoint (this string str, CGPoint point, NSStringAttributes attributes) { }
	}

	public class NSStringDrawingContext : NSObject
	{
	}

	public static class NSAttributedStringDrawing
	{
		public static void DrawWithRect (this NSAttributedString str, CGRect rect, NSStringDrawingOptions options, NSStringDrawingContext context) { }

		public static CGRect BoundingRectWithSize (this NSAttributedString str, CGSize size, NSStringDrawingOptions options)
		{
			var s = NSStringDrawing.StringSize (str?.Value, null);
			var w = Math.Min ((double) s.Width, (double) size.Width);
			var lines = w > 0 ? Math.Ceiling ((double) s.Width / w) : 1;
			return new CGRect (0, 0, w, (double) s.Height * lines);
		}
	}
}
