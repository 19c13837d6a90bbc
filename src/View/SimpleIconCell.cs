/*
 * A SimpleCell with a 32×32 icon on its left. The BuildView override adds the icon after the
 * title. ApplyConstraints places the icon 8 points from the leading edge and the title 15 points
 * after the icon, with both vertically centred.
 */
using System;
using Foundation;
using AppKit;
using Util;
using Extensions;

namespace View
{
	[Register("SimpleIconCell")]
	public class SimpleIconCell : SimpleCell
	{
		public SimpleIconCell (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// This calls SimpleCell's bool constructor with the default value, whose Initialize runs
		/// the overrides below.
		/// </summary>
		public SimpleIconCell() : base()
		{
		}

		[Export("initWithCoder:")]
		public SimpleIconCell(NSCoder coder) : base(coder)
		{
		}

		public override void BuildView ()
		{
			base.BuildView ();

			Icon = new NSImageView ();
			AddSubview (Icon);
		}

		public override void ApplyConstraints ()
		{
			Icon.BuildConstraint ().H ().LeadingSpace (8, null).Width (32)
				.V ().Center ().Height (32).Build ();

			Title.BuildConstraint ().H ().LeadingSpace (15, Icon).TrailingSpace (8, null)
				.V ().Center ().Build ();
		}

		[Outlet]
		public NSImageView Icon { get; set; }
	}
}
