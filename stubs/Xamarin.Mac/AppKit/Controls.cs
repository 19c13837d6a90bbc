// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSCell : NSObject
	{
		NSAttributedString attributed;
		string value = string.Empty;

		public NSCell () { }
		public NSCell (string aString) { value = aString ?? string.Empty; }
		public NSCell (NSImage image) { Image = image; }
		/// <summary>
		/// The coder is ignored, so a cell made from an archive starts empty with default settings,
		/// while AppKit's initializer reads the cell's settings from the archive.
		/// </summary>
		[Export ("initWithCoder:")]
		public NSCell (NSCoder coder) { }
		protected internal NSCell (IntPtr handle) : base (handle) { }

		public virtual string StringValue {
			get => value;
			set { this.value = value ?? string.Empty; attributed = null; }
		}
		public virtual NSAttributedString AttributedStringValue {
			get => attributed ?? new NSAttributedString (value);
			set { attributed = value; this.value = value?.Value ?? string.Empty; }
		}
		public virtual string Title { get => StringValue; set => StringValue = value; }
		public virtual NSFont Font { get; set; } = NSFont.SystemFontOfSize (NSFont.SystemFontSize);
		public virtual NSTextAlignment Alignment { get; set; } = NSTextAlignment.Natural;
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Highlighted { get; set; }
		public virtual bool Editable { get; set; }
		public virtual bool Selectable { get; set; }
		public virtual bool Bordered { get; set; }
		public virtual bool Wraps { get; set; }
		public virtual bool UsesSingleLineMode { get; set; }
		public virtual bool TruncatesLastVisibleLine { get; set; }
		public virtual NSCellStateValue State { get; set; }
		public virtual NSImage Image { get; set; }

		public virtual void DrawWithFrame (CGRect cellFrame, NSView inView) => DrawInteriorWithFrame (cellFrame, inView);
		/// <summary>
		/// Draws nothing, whereas an AppKit cell draws its text or image into the frame here.
		/// </summary>
		public virtual void DrawInteriorWithFrame (CGRect cellFrame, NSView inView) { }
		public virtual void Highlight (bool flag, CGRect withFrame, NSView inView) => Highlighted = flag;
		public virtual CGRect TitleRectForBounds (CGRect theRect) => theRect;
		public virtual CGSize CellSizeForBounds (CGRect bounds)
		{
			// The wrapped height is estimated rather than laid out. The line count is the text's
			// width over the bounds' width, rounded up: text 250 wide in bounds 100 wide gives 3
			// lines of its single-line height. AppKit breaks lines at words, so it can need more
			// lines.
			var size = NSStringDrawing.StringSize (StringValue, new NSStringAttributes { Font = Font });
			if (UsesSingleLineMode || size.Width <= bounds.Width || bounds.Width <= 0)
				return new CGSize (Math.Min ((double) size.Width, (double) bounds.Width), size.Height);
			return new CGSize (bounds.Width, size.Height * (nfloat) Math.Ceiling ((double) (size.Width / bounds.Width)));
		}
	}

	public class NSActionCell : NSCell
	{
		public NSActionCell () { }
		public NSActionCell (string aString) : base (aString) { }
		public NSActionCell (NSImage image) : base (image) { }
		public NSActionCell (NSCoder coder) : base (coder) { }
		protected internal NSActionCell (IntPtr handle) : base (handle) { }
	}

	public class NSTextFieldCell : NSActionCell
	{
		public NSTextFieldCell () { }
		public NSTextFieldCell (string aString) : base (aString) { }
		public NSTextFieldCell (NSImage image) : base (image) { }
		[Export ("initWithCoder:")]
		public NSTextFieldCell (NSCoder coder) : base (coder) { }
		protected internal NSTextFieldCell (IntPtr handle) : base (handle) { }

		public virtual NSColor TextColor { get; set; } = NSColor.Black;
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual string PlaceholderString { get; set; }
	}

	public class NSTableHeaderCell : NSTextFieldCell
	{
		public NSTableHeaderCell () { }
		public NSTableHeaderCell (string aString) : base (aString) { }
		[Export ("initWithCoder:")]
		public NSTableHeaderCell (NSCoder coder) : base (coder) { }
		protected internal NSTableHeaderCell (IntPtr handle) : base (handle) { }
	}

	public class NSButtonCell : NSActionCell
	{
		public NSButtonCell () { }
		[Export ("initWithCoder:")]
		public NSButtonCell (NSCoder coder) : base (coder) { }
		protected internal NSButtonCell (IntPtr handle) : base (handle) { }

		public virtual NSCellImagePosition ImagePosition { get; set; }
		public virtual NSImageScale ImageScale { get; set; }
	}

	public class NSControl : NSView
	{
		NSCell cell;

		public NSControl () { }
		public NSControl (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSControl (NSCoder coder) : base (coder) { }
		protected NSControl (NSObjectFlag t) : base (t) { }
		protected internal NSControl (IntPtr handle) : base (handle) { }

		internal virtual NSCell CreateCell () => new NSActionCell ();

		public virtual NSCell Cell {
			get => cell ??= CreateCell ();
			set => cell = value;
		}

		public event EventHandler Activated;

		public virtual Selector Action { get; set; }
		public virtual NSObject Target { get; set; }
		public virtual bool Enabled { get => Cell.Enabled; set => Cell.Enabled = value; }
		public virtual string StringValue { get => Cell.StringValue; set => Cell.StringValue = value; }
		public virtual NSAttributedString AttributedStringValue { get => Cell.AttributedStringValue; set => Cell.AttributedStringValue = value; }
		public virtual NSFont Font { get => Cell.Font; set => Cell.Font = value; }
		public virtual NSTextAlignment Alignment { get => Cell.Alignment; set => Cell.Alignment = value; }
		public virtual NSLineBreakMode LineBreakMode { get => Cell.LineBreakMode; set => Cell.LineBreakMode = value; }
		public virtual bool Highlighted { get => Cell.Highlighted; set => Cell.Highlighted = value; }
		public virtual bool UsesSingleLineMode { get => Cell.UsesSingleLineMode; set => Cell.UsesSingleLineMode = value; }

		public virtual void SizeToFit () => SetFrameSize (IntrinsicContentSize);

		public override CGSize IntrinsicContentSize => Cell.CellSizeForBounds (new CGRect (0, 0, nfloat.MaxValue, nfloat.MaxValue));

		/// <summary>
		/// Always returns true, and with no target nothing is dispatched. AppKit instead looks
		/// along the responder chain for a target and returns false when none takes the action.
		/// </summary>
		public virtual bool SendAction (Selector theAction, NSObject theTarget)
		{
			Activated?.Invoke (this, EventArgs.Empty);
			if (theAction != null && theTarget != null)
				SelectorDispatch.Send (theTarget, theAction.Name, this);
			return true;
		}

		// A click made in code, as a user's would be: a disabled control ignores it.
		public virtual void PerformClick (NSObject sender)
		{
			if (!Enabled)
				return;
			WillPerformClick ();
			SendAction (Action, Target);
		}

		internal virtual void WillPerformClick () { }
	}

	public class NSButton : NSControl
	{
		NSButtonType type = NSButtonType.MomentaryPushIn;

		public NSButton () { }
		public NSButton (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSButton (NSCoder coder) : base (coder) { }
		protected NSButton (NSObjectFlag t) : base (t) { }
		protected internal NSButton (IntPtr handle) : base (handle) { }

		internal override NSCell CreateCell () => new NSButtonCell ();

		NSButtonCell ButtonCell => Cell as NSButtonCell ?? new NSButtonCell ();

		public virtual string Title { get => Cell.Title; set => Cell.Title = value; }
		public virtual NSAttributedString AttributedTitle { get => Cell.AttributedStringValue; set => Cell.AttributedStringValue = value; }
		public virtual NSCellStateValue State { get => Cell.State; set => Cell.State = value; }
		public virtual NSImage Image { get => Cell.Image; set => Cell.Image = value; }
		public virtual NSCellImagePosition ImagePosition { get => ButtonCell.ImagePosition; set => ButtonCell.ImagePosition = value; }
		public virtual NSImageScale ImageScaling { get => ButtonCell.ImageScale; set => ButtonCell.ImageScale = value; }
		public virtual bool Bordered { get => Cell.Bordered; set => Cell.Bordered = value; }
		public virtual bool AllowsMixedState { get; set; }
		public virtual void SetButtonType (NSButtonType aType) => type = aType;

		// Toggle-style buttons change state before the action is sent, as in AppKit.
		internal override void WillPerformClick ()
		{
			switch (type) {
			case NSButtonType.Radio:
				State = NSCellStateValue.On;
				break;
			case NSButtonType.Switch:
			case NSButtonType.PushOnPushOff:
			case NSButtonType.Toggle:
			case NSButtonType.OnOff:
				// Off goes to On, On goes to Mixed when mixed is allowed, and any other state goes
				// to Off. AppKit cycles on, off, mixed, so a button allowing mixed state goes
				// there from Off to Mixed.
				if (State == NSCellStateValue.Off)
					State = NSCellStateValue.On;
				else if (State == NSCellStateValue.On && AllowsMixedState)
					State = NSCellStateValue.Mixed;
				else
					State = NSCellStateValue.Off;
				break;
			}
		}
	}

	public interface INSTextFieldDelegate { }

	public class NSTextField : NSControl
	{
		bool editing;

		public NSTextField () { }
		public NSTextField (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSTextField (NSCoder coder) : base (coder) { }
		protected NSTextField (NSObjectFlag t) : base (t) { }
		protected internal NSTextField (IntPtr handle) : base (handle) { }

		internal override NSCell CreateCell () => new NSTextFieldCell { Editable = true, Selectable = true, Bordered = true };

		NSTextFieldCell TextCell => Cell as NSTextFieldCell ?? new NSTextFieldCell ();

		public virtual INSTextFieldDelegate Delegate { get => WeakDelegate as INSTextFieldDelegate; set => WeakDelegate = value as NSObject; }
		/// <summary>
		/// Holds the delegate as a strong reference, whereas AppKit does not retain a text field's
		/// delegate.
		/// </summary>
		public virtual NSObject WeakDelegate { get; set; }
		public virtual NSColor TextColor { get => TextCell.TextColor; set => TextCell.TextColor = value; }
		public virtual NSColor BackgroundColor { get => TextCell.BackgroundColor; set => TextCell.BackgroundColor = value; }
		public virtual bool DrawsBackground { get => TextCell.DrawsBackground; set => TextCell.DrawsBackground = value; }
		public virtual bool Bordered { get => Cell.Bordered; set => Cell.Bordered = value; }
		public virtual bool Editable { get => Cell.Editable; set => Cell.Editable = value; }
		public virtual bool Selectable { get => Cell.Selectable; set => Cell.Selectable = value; }
		public virtual string PlaceholderString { get => TextCell.PlaceholderString; set => TextCell.PlaceholderString = value; }
		public virtual nint MaximumNumberOfLines { get; set; }
		public virtual nfloat PreferredMaxLayoutWidth { get; set; }
		public virtual bool AllowsEditingTextAttributes { get; set; }

		public override bool BecomeFirstResponder ()
		{
			editing = Editable && Enabled;
			return true;
		}

		// Leaving the field ends its editing, which its delegate hears as controlTextDidEndEditing:.
		public override bool ResignFirstResponder ()
		{
			if (editing) {
				editing = false;
				SelectorDispatch.Send (WeakDelegate, "controlTextDidEndEditing:", NSNotification.FromName ("NSControlTextDidEndEditingNotification", this));
			}
			return true;
		}
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField () { }
		[Export ("initWithCoder:")]
		public NSSecureTextField (NSCoder coder) : base (coder) { }
		protected internal NSSecureTextField (IntPtr handle) : base (handle) { }
	}

	public class NSText : NSView
	{
		public NSText () { }
		[Export ("initWithCoder:")]
		public NSText (NSCoder coder) : base (coder) { }
		protected internal NSText (IntPtr handle) : base (handle) { }
	}

	public class NSTextView : NSText
	{
		public NSTextView () { }
		[Export ("initWithCoder:")]
		public NSTextView (NSCoder coder) : base (coder) { }
		protected internal NSTextView (IntPtr handle) : base (handle) { }
	}

	public class NSImageView : NSControl
	{
		public NSImageView () { }
		public NSImageView (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSImageView (NSCoder coder) : base (coder) { }
		protected internal NSImageView (IntPtr handle) : base (handle) { }

		public virtual NSImage Image { get; set; }
		public virtual NSImageScale ImageScaling { get; set; }
		public override CGSize IntrinsicContentSize => Image?.Size ?? new CGSize (-1, -1);
	}

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicator () { }
		public NSProgressIndicator (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSProgressIndicator (NSCoder coder) : base (coder) { }
		protected NSProgressIndicator (NSObjectFlag t) : base (t) { }
		protected internal NSProgressIndicator (IntPtr handle) : base (handle) { }

		internal bool Animating;
		public virtual NSProgressIndicatorStyle Style { get; set; }
		/// <summary>
		/// Only records the flag; AppKit animates the indicator on screen.
		/// </summary>
		public virtual void StartAnimation (NSObject sender) => Animating = true;
		public virtual void StopAnimation (NSObject sender) => Animating = false;
	}
}
