/*
 * Styles AppKit buttons as rounded, filled buttons with a centred, coloured title. The
 * two-argument overload supplies the default green fill and white text.
 */
using AppKit;
using Foundation;

namespace Util
{
	public static class ButtonHelper
	{
		public static void CreateDefaultAppButton(NSButton button, string text)
		{
			ButtonHelper.CreateDefaultAppButton(button, ColorHelper.GREEN_COLOR, text, NSColor.White);
		}

		public static void CreateDefaultAppButton(NSButton button, NSColor buttonColour, string text, NSColor textColour)
		{
			button.FocusRingType = NSFocusRingType.None;
			// Layer backing is switched on first so that Layer exists before its colour and radius
			// are set.
			button.WantsLayer = true;
			button.Layer.BackgroundColor = buttonColour.CGColor;
			// Half the current height gives fully rounded ends: a 30-point-high button gets a
			// radius of 15. The radius is not recomputed if the frame later changes.
			button.Layer.CornerRadius = button.Frame.Height / 2;
			button.AttributedTitle = ButtonTitleWithString(text, textColour, button.Font);
		}

		/// <summary>
		/// Alignment defaults to centred, and the title uses the font passed in, which
		/// CreateDefaultAppButton takes from the button itself.
		/// </summary>
		public static NSAttributedString ButtonTitleWithString(string title, NSColor titleColour, NSFont font, NSTextAlignment alignment = NSTextAlignment.Center)
		{
			NSMutableParagraphStyle style = new NSMutableParagraphStyle();
			style.Alignment = alignment;

			return new NSAttributedString(title, font, titleColour, backgroundColor: null, underlineColor: null, strikethroughColor: null, strokeColor: null, underlineStyle: NSUnderlineStyle.None, strikethroughStyle: NSUnderlineStyle.None, paragraphStyle: style);
		}
	}
}
