/*
 * An item cell that shows one non-editable, multi-line text field. Its text is dark grey by
 * default and blue while highlighted, if AllowHighlight is set. Initialize calls the virtual
 * BuildView and then ApplyConstraints, so subclasses can add views and replace the layout. The
 * bool constructor and AwakeFromNib build the view, while the handle and coder constructors do
 * not.
 */
using System;
using Foundation;
using AppKit;
using Util;
using Extensions;

namespace View
{
	[Register("SimpleCell")]
	public class SimpleCell : ItemCell
	{
		/// <summary>
		/// This gates only the blue text. DidUnhighlight always restores grey.
		/// </summary>
		public bool AllowHighlight { get; set; } = true;

		public SimpleCell (IntPtr handle) : base (handle)
		{
		}

		public SimpleCell(bool divider = false) : base(divider)
		{
			Initialize ();
		}

		[Export("initWithCoder:")]
		public SimpleCell(NSCoder coder) : base(coder)
		{
		}

		[Outlet]
		public NSTextField Title { get; set; }

		/// <summary>
		/// The value is read only while BuildView runs, so setting it after construction leaves the
		/// existing field unchanged.
		/// </summary>
		public NSLineBreakMode LineBreakMode { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}

		public virtual void BuildView ()
		{
			Title = new NSTextField ();
			Title.BackgroundColor = NSColor.Clear;
			Title.Font = NSFont.SystemFontOfSize (NSFont.SystemFontSize);
			Title.Bordered = false;
			Title.Editable = false;
			Title.Selectable = false;
			Title.Cell.UsesSingleLineMode = false;
			Title.Cell.LineBreakMode = LineBreakMode;
			AddSubview (Title);
		}

		public virtual void ApplyConstraints()
		{
			// The title is vertically centred, flush to the leading edge and 3 points from the
			// trailing edge.
			this.Title.BuildConstraint ().V ().Center ().H ().LeadingSpace (0).TrailingSpace (3).Build ();
		}

		void Initialize()
		{
			BuildView ();

			Title.TextColor = NSColor.Clear.FromHex ("#333333");
			ApplyConstraints ();
		}

		public override void DidHighlight ()
		{
			base.DidHighlight ();
			if (AllowHighlight)
			{
				Title.TextColor = ColorHelper.BLUE_COLOR;
			}
		}

		public override void DidUnhighlight ()
		{
			base.DidUnhighlight ();
			Title.TextColor = NSColor.Clear.FromHex ("#333333");
		}
	}
}
