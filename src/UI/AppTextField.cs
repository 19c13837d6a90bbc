/*
 * Keeps two AppKit text fields in one view so that plain and secure entry can be swapped without
 * losing the typed text. Placeholder, text and enabled state are set on both fields. Each field's
 * action is raised as this view's Activated event. Reads go through TextView, the visible field.
 * An optional validator is wrapped so that each check also draws its result as a label below the
 * box.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Extensions;
using Util;
using Utilizr.Validation;

namespace UI
{
	/// <summary>
	/// Rounded text box holding a plain and a secure field, of which IsSecure shows one. Each check
	/// made through InputValidater (by the form, or when the user leaves the field) shows its
	/// messages in red under the box, inside ValidationDestinationView (or the superview).
	/// </summary>
	[Register ("AppTextField")]
	public class AppTextField : NSView
	{
		NSTextField _textField;
		NSSecureTextField _secureField;
		NSTextField _validationLabel;
		Validater _inputValidater;
		bool _isSecure;

		public event EventHandler Activated;

		public AppTextField (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public AppTextField (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public AppTextField (string placeholder, bool secure)
		{
			Initialize ();
			PlaceholderText = placeholder;
			IsSecure = secure;
		}

		void Initialize ()
		{
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.White.CGColor;
			Layer.CornerRadius = 5;

			_textField = new NSTextField ();
			_secureField = new NSSecureTextField ();
			foreach (var field in new NSTextField[] { _textField, _secureField }) {
				field.Bordered = false;
				field.DrawsBackground = false;
				field.FocusRingType = NSFocusRingType.None;
				// This view is the delegate of both fields, which is how controlTextDidEndEditing:
				// reaches EditingEnded below.
				field.WeakDelegate = this;
				field.Activated += (sender, e) => Activated?.Invoke (this, e);
				AddSubview (field);
				// Both fields get the same constraints and sit in the same place, so their Hidden
				// flags decide which one is seen.
				field.BuildConstraint ().H ().FillParent (8).V ().Center ().Build ();
			}
			_secureField.Hidden = true;
		}

		public Validater InputValidater {
			get { return _inputValidater; }
			set {
				// The setter stores a new Validater built around a lambda instead of the given
				// one, and the getter returns that. Each check made through it therefore also
				// calls ShowValidation. Setting null turns validation off.
				_inputValidater = value == null ? null : new Validater (input => {
					var result = value.Validate (input);
					ShowValidation (result);
					return result;
				});
			}
		}

		public NSView ValidationDestinationView { get; set; }

		/// <summary>
		/// The field currently shown.
		/// </summary>
		public NSTextField TextView {
			get { return _isSecure ? _secureField : _textField; }
		}

		public string Text {
			get { return TextView.StringValue; }
			set {
				// Both fields hold the same text so that switching IsSecure keeps it. A null value
				// is stored as an empty string.
				_textField.StringValue = value ?? string.Empty;
				_secureField.StringValue = value ?? string.Empty;
			}
		}

		public string PlaceholderText {
			get { return _textField.PlaceholderString; }
			set {
				_textField.PlaceholderString = value;
				_secureField.PlaceholderString = value;
			}
		}

		public bool IsSecure {
			get { return _isSecure; }
			set {
				// The text is read from the field shown before the switch and written back to
				// both, since the user only edits the visible one.
				var text = Text;
				_isSecure = value;
				_textField.Hidden = value;
				_secureField.Hidden = !value;
				Text = text;
			}
		}

		public NSFont TextFont {
			get { return _textField.Font; }
			set { _textField.Font = value; }
		}

		public NSFont SecureFont {
			get { return _secureField.Font; }
			set { _secureField.Font = value; }
		}

		public bool Enabled {
			get { return TextView.Enabled; }
			set {
				_textField.Enabled = value;
				_secureField.Enabled = value;
			}
		}

		public override bool BecomeFirstResponder ()
		{
			// Focus goes to the visible inner field instead of this view. Without a window, false
			// is returned.
			return Window != null && Window.MakeFirstResponder (TextView);
		}

		[Export ("controlTextDidEndEditing:")]
		public void EditingEnded (NSNotification notification)
		{
			InputValidater?.Validate (Text);
		}

		void ShowValidation (ValidationResult result)
		{
			var destination = ValidationDestinationView ?? Superview;
			if (destination == null)
				return;

			if (_validationLabel == null) {
				_validationLabel = new NSTextField {
					Bordered = false,
					Editable = false,
					DrawsBackground = false,
					TextColor = ColorHelper.RED_COLOR,
					Font = NSFont.SystemFontOfSize (11),
				};
			}
			// The label is created once and moved whenever the destination changes, so each field
			// has at most one label.
			if (_validationLabel.Superview != destination) {
				_validationLabel.RemoveFromSuperview ();
				destination.AddSubview (_validationLabel);
			}

			_validationLabel.StringValue = result.IsValid ? string.Empty : string.Join (Environment.NewLine, result.Messages);
			_validationLabel.Hidden = result.IsValid;
			var frame = ConvertRectToView (Bounds, destination);
			_validationLabel.SizeToFit ();
			var height = _validationLabel.Frame.Height;
			// In a flipped destination y grows downward, so the label starts at the box's bottom
			// edge. Otherwise it sits height points below the box's Y. For example, with the box
			// at Y 100 and a label 14 high in an unflipped view, the label goes at Y 86.
			_validationLabel.Frame = new CGRect (frame.X, destination.IsFlipped ? frame.GetMaxY () : frame.Y - height, frame.Width, height);
		}

		/// <summary>
		/// A message left in another view goes when the field leaves the window.
		/// </summary>
		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
			if (Window == null)
				_validationLabel?.RemoveFromSuperview ();
		}
	}
}
