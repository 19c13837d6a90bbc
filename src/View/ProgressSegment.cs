/*
 * A pill-shaped progress bar. A white underlay with a border holds dark centred text. Above it, a
 * Bar view holds the coloured BarLayer and a white copy of the text, and its width follows
 * Progress. Setters raise PropertyChanged, and Initialize subscribes the view's own handler to it.
 * That handler animates a Progress change, copies Text into both labels, relays out after a
 * LeftMargin change, and restyles on any other change. Only the parameterless constructor and
 * AwakeFromNib build the subviews, so they must run before UseBorder, Layout or ApplyStyle are
 * used.
 */
using System;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Extensions;
using Foundation;
using Utilizr.Logging;
using Util;

namespace View
{
	[Register ("ProgressSegment")]
	public class ProgressSegment : NSView
	{
		NSTextField Title;
		NSTextField UnderlayTitle;
		NSView UnderlayBar;
		NSView Bar;
		NSView BarLayer;

		/// <summary>
		/// The underlay is inset by this amount on every side, and the underlay and BarLayer
		/// borders are drawn at this width.
		/// </summary>
		float BorderWidth = 2;

		NSColor _color = ColorHelper.BLUE_COLOR;

		public ProgressSegment (IntPtr handle) : base (handle)
		{
		}

		public ProgressSegment (Foundation.NSCoder coder) : base(coder)
		{
		}

		public ProgressSegment () : base ()
		{
			Initialize ();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public NSColor Color
		{
			get {
				return _color;
			}
			set {
				// This compares references, so assigning a distinct but equal NSColor still
				// notifies and redraws.
				if ((object)this._color == (object)value) {
					return;
				}
				_color = value;
				OnPropertyChanged ("Color");
				NeedsDisplay = true;
			}
		}

		double _progress;

		public double Progress
		{
			get { return _progress; }
			set
			{
				if (Equals(_progress, value))
					return;

				_progress = value;
				OnPropertyChanged("Progress");
			}
		}

		string _text;

		public string Text
		{
			get { return _text; }
			set
			{
				if (string.Equals(_text, value))
					return;

				_text = value;
				OnPropertyChanged("Text");
			}
		}

		public bool UseBorder
		{
			get 
			{
				// Hiding the underlay removes both its white fill and its border.
				return !UnderlayBar.Hidden;
			}
			set
			{
				UnderlayBar.Hidden = !value;
				OnPropertyChanged("UseBorder");
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}

		public void ApplyStyle()
		{
			BarLayer.Layer.BackgroundColor = Color.CGColor;

			UnderlayBar.Layer.BorderColor = Color.CGColor;
		}

		public override void Layout ()
		{
			// For 100×20 bounds, the underlay frame is (2,2,96,16) with corner radius 8, while
			// BarLayer gets radius 10.
			UnderlayBar.Frame = CGRect.Inflate (Bounds, -BorderWidth, -BorderWidth);

			UnderlayBar.Layer.CornerRadius = Bounds.Height / 2 - BorderWidth;

			Bar.Frame = ProgressFrame ();

			BarLayer.Frame = ProgressFrame ();
			BarLayer.Layer.CornerRadius = Bounds.Height / 2;

			UnderlayTitle.SizeToFit ();
			// Both labels start at LeftMargin, span to the right edge and are vertically centred.
			UnderlayTitle.Frame = new CGRect (LeftMargin, Bounds.Height / 2 - UnderlayTitle.Frame.Height / 2, Bounds.Width - LeftMargin, UnderlayTitle.Frame.Height);

			Title.SizeToFit ();
			// Title reuses UnderlayTitle's height and offset, so both copies of the text sit in
			// the same place.
			Title.Frame = new CGRect (LeftMargin, Bounds.Height / 2 - UnderlayTitle.Frame.Height / 2, Bounds.Width - LeftMargin, UnderlayTitle.Frame.Height);

			base.Layout ();
		}

		nfloat _leftMargin;

		public nfloat LeftMargin
		{
			get { return _leftMargin; }
			set
			{
				if (object.Equals(_leftMargin, value))
					return;

				_leftMargin = value;
				OnPropertyChanged("LeftMargin");
			}
		}

		void UpdateProgressBar(bool animated)
		{
			// Values are clamped to the range 0 to 1, with a small tolerance. Assigning Progress
			// here raises the notification again, which runs an animated update with the clamped
			// value before this call continues. For example, 1.5 first triggers an animated pass
			// at 1, and then this pass finishes at 1.
			if (Progress > 1.0001f)
			{
				Progress = 1;
			}
			if (Progress < -0.0001f)
			{
				Progress = 0;
			}

			// Below 0.0001 the whole bar, including its white text, is hidden.
			Bar.Hidden = Progress < 0.0001f;

			if (animated)
			{
				NSAnimationContext.RunAnimation (obj => { 
					obj.Duration = 0.1f;
					UnderlayBar.Animator.Frame = CGRect.Inflate (Bounds, -BorderWidth, -BorderWidth);

					Bar.Animator.Frame = ProgressFrame ();
					BarLayer.Animator.Frame = ProgressFrame ();
				}, null);
			}
			else
			{
				UnderlayBar.Frame = CGRect.Inflate (Bounds, -BorderWidth, -BorderWidth);

				Bar.Frame = ProgressFrame ();
				BarLayer.Frame = ProgressFrame ();
			}
		}

		CGRect ProgressFrame()
		{
			// The width is 2·LeftMargin plus (Width − 2·LeftMargin)·Progress. For example, with
			// width 200, LeftMargin 10 and progress 0.5, the bar is 20 + 180·0.5 = 110 wide. Any
			// visible progress is therefore at least the padding wide.
			nfloat padding = 2 * LeftMargin;

			// Progress below 0.001 gives a bar of zero width but full height.
			if (Progress < 0.001f)
				return new CGRect(0, 0, 0, Bounds.Height);

			return new CGRect (0, 0, padding + (Bounds.Width - padding) * Progress, Bounds.Height);
		}

		void Initialize()
		{
			WantsLayer = true;

			UnderlayBar = new NSView{ WantsLayer = true };

			UnderlayBar.Layer.BackgroundColor = NSColor.White.CGColor;
			UnderlayBar.Layer.BorderWidth = BorderWidth;

			this.AddSubview (UnderlayBar);

			UnderlayBar.Frame = CGRect.Inflate (Bounds, -BorderWidth, -BorderWidth);

			UnderlayTitle = new NSTextField ()
			{
				Bordered = false,
				BackgroundColor = NSColor.Clear,
			};

			UnderlayTitle.Editable = false;

			UnderlayTitle.FocusRingType = NSFocusRingType.None;

			UnderlayTitle.TextColor = NSColor.Clear.FromHex ("#333333");

			UnderlayTitle.Font = NSFont.SystemFontOfSize (13);
			UnderlayTitle.Alignment = NSTextAlignment.Center;

			AddSubview (UnderlayTitle);

			// Bar has no layer itself and only holds BarLayer, which draws the coloured fill, and
			// Title.
			Bar = new NSView{ WantsLayer = false };
			BarLayer = new NSView{ WantsLayer = true };

			BarLayer.Layer.BorderColor = NSColor.White.CGColor;
			BarLayer.Layer.BorderWidth = BorderWidth;

			this.AddSubview(Bar);

			Bar.AddSubview(BarLayer);

			Title = new NSTextField ()
			{
				Bordered = false,
				BackgroundColor = NSColor.Clear,
			};

			Title.Editable = false;

			Title.FocusRingType = NSFocusRingType.None;

			Title.TextColor = NSColor.White;

			Title.Font = NSFont.SystemFontOfSize (13);
			Title.Alignment = NSTextAlignment.Center;

			Bar.AddSubview (Title);
				
			// These run before the handler is subscribed, so the first frame update is not
			// animated and styling happens directly.
			UpdateProgressBar (false);

			ApplyStyle ();

			this.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Progress")
				{
					UpdateProgressBar(true);
				}
				else if (e.PropertyName == "Text")
				{
					// A null Text leaves both labels showing their previous string.
					if (Text != null)
					{
						UnderlayTitle.StringValue = Text;
						Title.StringValue = Text;
						NeedsLayout = true;
					}

				}
				else if (e.PropertyName == "LeftMargin")
				{
					NeedsLayout = true;

					UpdateProgressBar(false);
				}
				else
				{
					// Every other notification, including Color and UseBorder, reapplies the
					// colour to the fill and the border.
					ApplyStyle ();
				}
			};
		}
			
		public virtual void OnPropertyChanged (string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
