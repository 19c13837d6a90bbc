// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSColor : NSObject
	{
		readonly nfloat r, g, b, a;

		NSColor (nfloat r, nfloat g, nfloat b, nfloat a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}

		public static NSColor FromDeviceRgba (nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor (red, green, blue, alpha);
		public static NSColor FromDeviceWhite (nfloat white, nfloat alpha) => new NSColor (white, white, white, alpha);

		public static NSColor Black => new NSColor (0, 0, 0, 1);
		public static NSColor White => new NSColor (1, 1, 1, 1);
		public static NSColor Clear => new NSColor (0, 0, 0, 0);
		public static NSColor Red => new NSColor (1, 0, 0, 1);
		public static NSColor Green => new NSColor (0, 1, 0, 1);
		public static NSColor Blue => new NSColor (0, 0, 1, 1);
		public static NSColor Cyan => new NSColor (0, 1, 1, 1);
		public static NSColor LightGray => new NSColor ((nfloat) (2 / 3.0), (nfloat) (2 / 3.0), (nfloat) (2 / 3.0), 1);

		public virtual nfloat RedComponent => r;
		public virtual nfloat GreenComponent => g;
		public virtual nfloat BlueComponent => b;
		public virtual nfloat AlphaComponent => a;
		public virtual NSColor ColorWithAlphaComponent (nfloat alpha) => new NSColor (r, g, b, alpha);
		/// <summary>
		/// Hands back this same color for any color space, whereas AppKit converts the color and
		/// can return null when it cannot.
		/// </summary>
		public virtual NSColor UsingColorSpace (NSColorSpace space) => this;
		public virtual CGColor CGColor => new CGColor (r, g, b, a);
		/// <summary>
		/// Set, SetFill and SetStroke change nothing here, whereas AppKit makes this color the
		/// current drawing color.
		/// </summary>
		public virtual void Set () { }
		public virtual void SetFill () { }
		public virtual void SetStroke () { }
		public override string Description => $"NSColor({r}, {g}, {b}, {a})";
	}

	public class NSColorSpace : NSObject
	{
		public static NSColorSpace DeviceRGB { get; } = new NSColorSpace ();
	}

	public class NSFontDescriptor : NSObject
	{
		internal string Family;
		internal NSFontSymbolicTraits Traits;
		public virtual NSFontDescriptor FontDescriptorWithSymbolicTraits (NSFontSymbolicTraits traits) => new NSFontDescriptor { Family = Family, Traits = traits };
	}

	public class NSFont : NSObject
	{
		NSFont (string name, nfloat size, NSFontSymbolicTraits traits)
		{
			FontName = name;
			PointSize = size;
			FontDescriptor = new NSFontDescriptor { Family = name, Traits = traits };
		}

		public static NSFont SystemFontOfSize (nfloat fontSize) => new NSFont (".SystemFont", fontSize, 0);
		/// <summary>
		/// The weight is ignored, so this gives the same font as the one-argument overload; AppKit
		/// picks a font of that weight.
		/// </summary>
		public static NSFont SystemFontOfSize (nfloat fontSize, nfloat weight) => new NSFont (".SystemFont", fontSize, 0);
		public static NSFont BoldSystemFontOfSize (nfloat fontSize) => new NSFont (".SystemFont", fontSize, NSFontSymbolicTraits.BoldTrait);
		public static NSFont MonospacedDigitSystemFontOfSize (nfloat fontSize, nfloat weight) => new NSFont (".SystemFont", fontSize, 0);
		public static NSFont FromFontName (string fontName, nfloat fontSize) => new NSFont (fontName, fontSize, 0);
		public static NSFont FromDescription (NSFontDescriptor fontDescriptor, nfloat fontSize) => new NSFont (fontDescriptor.Family, fontSize, fontDescriptor.Traits);
		public static nfloat SystemFontSize => 13;
		public static nfloat SmallSystemFontSize => 11;

		public virtual string FontName { get; }
		public virtual string FamilyName => FontName;
		public virtual nfloat PointSize { get; }
		public virtual NSFontDescriptor FontDescriptor { get; }
	}

	public class NSImage : NSObject
	{
		static readonly Dictionary<string, NSImage> named = new Dictionary<string, NSImage> ();
		NSData data;

		public NSImage () { }
		public NSImage (CGSize size) { Size = size; }
		public NSImage (NSData data) { this.data = data; }
		protected NSImage (IntPtr handle) : base (handle) { }

		// Art that isn't shipped: each name gives one blank placeholder image.
		public static NSImage ImageNamed (string name)
		{
			lock (named) {
				if (!named.TryGetValue (name, out var image))
					named [name] = image = new NSImage (new CGSize (16, 16)) { Name = name };
				return image;
			}
		}

		public virtual string Name { get; set; }
		public virtual CGSize Size { get; set; }
		public virtual bool Template { get; set; }
		/// <summary>
		/// Always true here, while AppKit answers false for an image that cannot be drawn.
		/// </summary>
		public virtual bool IsValid => true;
		public virtual NSObject Copy () => new NSImage (Size) { Name = Name, Template = Template, data = data };
		public virtual NSData AsTiff () => data ?? new NSData ();
		public virtual void LockFocus () { }
		public virtual void UnlockFocus () { }
		public virtual void DrawInRect (CGRect dstRect, CGRect srcRect, NSCompositingOperation operation, nfloat delta) { }
		public virtual void Draw (CGRect rect) { }
		public virtual void Draw (CGRect dstSpacePortionRect, CGRect srcSpacePortionRect, NSCompositingOperation op, nfloat requestedAlpha, bool respectContextIsFlipped, NSDictionary hints) { }
	}

	public class NSCursor : NSObject
	{
		public static NSCursor ArrowCursor { get; } = new NSCursor ();
		public static NSCursor PointingHandCursor { get; } = new NSCursor ();
		public static NSCursor OperationNotAllowedCursor { get; } = new NSCursor ();
		public virtual void Set () { }
		public virtual void Pop () { }
	}

	public class NSEvent : NSObject
	{
		/// <summary>
		/// No modifier key ever reads as held here, unlike AppKit, which reports the keys currently
		/// down.
		/// </summary>
		public static NSEventModifierMask CurrentModifierFlags => 0;
		public virtual nint ClickCount { get; set; } = 1;
	}

	public class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; } = new NSGraphicsContext ();
		public static void GlobalSaveGraphicsState () { }
		public static void GlobalRestoreGraphicsState () { }
		/// <summary>
		/// Null here, where AppKit gives the context's Core Graphics context.
		/// </summary>
		public virtual CGContext GraphicsPort => null;
	}

	public static class NSGraphics
	{
		public static void RectFill (CGRect rect) { }
	}

	public class NSBezierPath : NSObject
	{
		public static void FillRect (CGRect rect) { }
		public virtual nfloat LineWidth { get; set; } = 1;
		public virtual NSLineCapStyle LineCapStyle { get; set; }
		public virtual void MoveTo (CGPoint point) { }
		public virtual void LineTo (CGPoint point) { }
		public virtual void AppendPathWithRoundedRect (CGRect rect, nfloat xRadius, nfloat yRadius) { }
		public virtual void Fill () { }
		public virtual void Stroke () { }
	}

	public struct NSEdgeInsets
	{
		public nfloat Top, Left, Bottom, Right;
		public NSEdgeInsets (nfloat top, nfloat left, nfloat bottom, nfloat right)
		{
			Top = top; Left = left; Bottom = bottom; Right = right;
		}
	}
}
