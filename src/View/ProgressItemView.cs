/*
 * Shows one CircularProgressItem as a ring with an icon inside, stacked above three right-aligned
 * text lines, and keeps that display in step with the item. Assigning Item raises this view's own
 * PropertyChanged, whose handler subscribes to the item and copies all its values in. After that,
 * Item_PropertyChanged applies each single change by property name. The view dims on hover and
 * runs the item's Clicked action on mouse-up, each gated by a flag copied from the item. Spinning
 * rotates the icon, and the animation stored under a key also serves as its state.
 */
#region

using System;
using System.ComponentModel;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Extensions;
using Foundation;
using Util;

#endregion

namespace View
{
	[Register ("ProgressItemView")]
	public class ProgressItemView : NSView
	{
		CircularProgressView _progress;

		public CircularProgressView Progress
		{
			get { return _progress; }
			set { 
				if (_progress == value)
					return;

				_progress = value;
				OnPropertyChanged ("Progress");
			}
		}

		NSTextField _title;

		public NSTextField Title
		{
			get { return _title; }
			set { 
				if (_title == value)
					return;

				_title = value;
				OnPropertyChanged ("Title");
			}
		}

		NSTextField _subtitle;

		public NSTextField Subtitle
		{
			get { return _subtitle; }
			set { 
				if (_subtitle == value)
					return;

				_subtitle = value;
				OnPropertyChanged ("Subtitle");
			}
		}

		NSTextField _subsubtitle;

		public NSTextField SubSubtitle
		{
			get { return _subsubtitle; }
			set { 
				if (_subsubtitle == value)
					return;

				_subsubtitle = value;
				OnPropertyChanged ("SubSubtitle");
			}
		}

		NSImageView _icon;

		public NSImageView Icon
		{
			get { return _icon; }
			set { 
				if (_icon == value)
					return;

				_icon = value;
				// Spinning is announced as well, because its getter reads the animation on the
				// Icon's layer.
				OnPropertyChanged ("Spinning");
				OnPropertyChanged ("Icon");
			}
		}

		CircularProgressItem _item;

		public CircularProgressItem Item
		{
			get { return _item; }
			set { 
				if (_item == value)
					return;

				// The old item must stop updating this view once it is replaced.
				if (_item != null)
					_item.PropertyChanged -= Item_PropertyChanged;
				_item = value;
				// Subscribing to the new item happens in the handler that Initialize attaches for
				// the "Item" name, so this notification is what binds the view.
				OnPropertyChanged ("Item");
			}
		}

		bool _disableMouseOver;
		public bool DisableMouseOver
		{
			get { return _disableMouseOver; }
			set { 
				if (Equals (_disableMouseOver, value))
					return;

				_disableMouseOver = value;
				OnPropertyChanged ("DisableMouseOver");
			}
		}

		bool _disableClick;
		public bool DisableClick
		{
			get { return _disableClick; }
			set { 
				if (Equals (_disableClick, value))
					return;

				_disableClick = value;
				OnPropertyChanged ("DisableClick");
			}
		}

		/// <summary>
		/// Key under which the rotation is stored on the icon layer; Spinning is true while an
		/// animation exists under it, and is removed by it.
		/// </summary>
		const string SpinningAnimationKey = "spinn";

		public bool Spinning
		{
			get { return Icon.Layer.AnimationForKey (SpinningAnimationKey) != null; }
			set {
				if (Equals (Spinning, value))
					return;

				if (value) {
					if (!Spinning) {
						// Only animate if we have to
						Icon.FixAnchorPoint (new CoreGraphics.CGPoint (0.5f, 0.5f));

						CABasicAnimation rotationAnim = new CABasicAnimation ();
						rotationAnim.KeyPath = "transform.rotation.y";
						rotationAnim.Duration = 2.0;
						rotationAnim.From = NSNumber.FromFloat (0);
						rotationAnim.To = NSNumber.FromDouble (2 * Math.PI);
						// With a 2 second period and RepeatCount int.MaxValue the turn repeats
						// without end in practice. RemovedOnCompletion false keeps it attached
						// until Spinning is set to false.
						rotationAnim.RepeatCount = int.MaxValue;
						rotationAnim.RemovedOnCompletion = false;
						Icon.Layer.AddAnimation (rotationAnim, SpinningAnimationKey);
					}
				} else {
					if (Spinning) {
						// Only remove if neccesary
						Icon.Layer.RemoveAnimation (SpinningAnimationKey);
					}
				}

				OnPropertyChanged ("Spinning");
			}
		}

		public ProgressItemView ()
		{
			Initialize ();
		}

		public ProgressItemView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Observing
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Builds the subviews from the bottom up. SubSubtitle sits on the bottom edge at 16 high,
		/// Subtitle 2 above it and Title 2 above that, each 20 high and full width. The ring fills
		/// the rest with a 5 point top margin and 15 point side insets, and the icon fills the
		/// ring.
		/// </summary>
		void Initialize ()
		{
			SubSubtitle = new NSTextField {
				Bordered = false,
				Alignment = NSTextAlignment.Right,
				Editable = false
			};

			// Monospaced digits keep numbers from shifting width as they change; earlier systems
			// use Menlo, falling back to the small system font if it cannot be loaded.
			if (VersionHelper.IsElCapitanOrHigher ()) {
				SubSubtitle.Font = NSFont.MonospacedDigitSystemFontOfSize (NSFont.SmallSystemFontSize, NSFontWeight.Regular);
			} else {
				var font = NSFont.FromFontName ("Menlo", NSFont.SmallSystemFontSize);
				if (font == null)
					font = NSFont.SystemFontOfSize (NSFont.SmallSystemFontSize);
				SubSubtitle.Font = font;
			}
			AddSubview (SubSubtitle);
			SubSubtitle.BuildConstraint ().H ().FillParent (0).V ().BottomSpace (0, null).Height (16).Build ();

			Subtitle = new NSTextField {
				Bordered = false,
				Alignment = NSTextAlignment.Right,
				Editable = false
			};

			AddSubview (Subtitle);
			Subtitle.BuildConstraint ().H ().FillParent (0).V ().BottomSpace (2, SubSubtitle).Height (20).Build ();

			Title = new NSTextField {
				Bordered = false,
				Alignment = NSTextAlignment.Right,
				Editable = false
			};

			AddSubview (Title);
			Title.BuildConstraint ().H ().FillParent (0).V ().BottomSpace (2, Subtitle).Height (20).Build ();


			Progress = new CircularProgressView ();
			AddSubview (Progress);

			// Position it from the title because when the message is too long, we want to be able to expand upward
			Progress.BuildConstraint ().V ().TopSpace (5, null).BottomSpace (0, Title).H ().FillParent (15).Build ();

			Icon = new NSImageView { WantsLayer = true };
			Progress.AddSubview (Icon);


			Icon.BuildConstraint ().FillParentAndBuild ();

			Icon.PostsFrameChangedNotifications = true;
			// Re-applies the centre anchor after every frame change of the icon, so the spin keeps
			// turning about its middle; the token is kept so Dispose can remove the observer.
			FrameSizeChangeObserver = NSNotificationCenter.DefaultCenter.AddObserver (NSView.FrameChangedNotification, obj => {
				Icon.FixAnchorPoint (new CGPoint (0.5f, 0.5f));
			}, Icon);

			// Removing the handler before adding it means repeated assignments of one item do not
			// subscribe it twice; then every item value is copied into the subviews once.
			PropertyChanged += (sender, e) => {
				if (e.PropertyName == "Item") {
					if (Item == null)
						return;

					if (Item != null)
						Item.PropertyChanged -= Item_PropertyChanged;
					Item.PropertyChanged += Item_PropertyChanged;

					Progress.LineColor = Item.ProgressColor;
					Progress.EmptyColor = Item.EmptyColor;

					Title.AttributedStringValue = Item.Title?.ToAttributedString (Title.Font, NSTextAlignment.Right) ?? new NSAttributedString (string.Empty);
					Subtitle.AttributedStringValue = Item.Subtitle?.ToAttributedString (Subtitle.Font, NSTextAlignment.Right) ?? new NSAttributedString (string.Empty);
					SubSubtitle.StringValue = Item.SubSubtitle ?? string.Empty;
					SubSubtitle.TextColor = Style.Color.ParseHex ("#888888").ToNSColor ();
					Progress.Value = Item.Progress;
					DisableMouseOver = Item.DisableMouseOver;
					DisableClick = Item.DisableClick;

					// Only a non-null IconFile loads an image here, whereas a later change to null
					// clears the image in Item_PropertyChanged.
					if (Item.IconFile != null) {
						Icon.Image = NSImage.ImageNamed (Item.IconFile);
					}

					Spinning = Item.IsInProgress;

				}
			};
		}

		NSObject FrameSizeChangeObserver;
		protected override void Dispose (bool disposing)
		{
			NSNotificationCenter.DefaultCenter.RemoveObserver (FrameSizeChangeObserver);
			base.Dispose (disposing);
		}

		/// <summary>
		/// Empty override: mouse-down is consumed without calling the base, and the click action
		/// runs on MouseUp.
		/// </summary>
		public override void MouseDown (NSEvent theEvent)
		{
		}

		public override void MouseUp (NSEvent theEvent)
		{
			base.MouseUp (theEvent);
			// A null Item or a null Clicked action makes this do nothing.
			if (!DisableClick) {
				Item?.Clicked?.Invoke ();
			}
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			if (!DisableMouseOver) {
				AlphaValue = 0.8f;
			}
			base.MouseEntered (theEvent);
		}

		public override void MouseExited (NSEvent theEvent)
		{
			// Opacity returns to 1 here even when hover dimming is disabled.
			AlphaValue = 1f;
			base.MouseExited (theEvent);
		}

		/// <summary>
		/// Replaces all tracking areas with one covering the current bounds, so enter and exit
		/// events follow size changes; ActiveAlways delivers them even when the window is not key.
		/// </summary>
		public override void UpdateTrackingAreas ()
		{
			foreach (var trackingArea in TrackingAreas()) {
				RemoveTrackingArea (trackingArea);
			}

			NSTrackingArea trackingRectangle = new NSTrackingArea (Bounds,
				NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways,
				this, new NSDictionary ());
			AddTrackingArea (trackingRectangle);

		}

		/// <summary>
		/// Updates only the subview tied to the changed item property; Clicked needs no branch
		/// because MouseUp reads Item.Clicked at click time.
		/// </summary>
		void Item_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ProgressColor") {
				Progress.LineColor = Item.ProgressColor;
			} else if (e.PropertyName == "EmptyColor") {
				Progress.EmptyColor = Item.EmptyColor;
			} else if (e.PropertyName == "Title") {
				// As in the initial binding, a null title becomes an empty string.
				Title.AttributedStringValue = Item.Title?.ToAttributedString (Title.Font, NSTextAlignment.Right) ?? new NSAttributedString (string.Empty);
			} else if (e.PropertyName == "Subtitle") {
				Subtitle.AttributedStringValue = Item.Subtitle?.ToAttributedString (Subtitle.Font, NSTextAlignment.Right) ?? new NSAttributedString (string.Empty);
			} else if (e.PropertyName == "SubSubtitle") {
				SubSubtitle.StringValue = Item.SubSubtitle ?? string.Empty;
			} else if (e.PropertyName == "Progress") {
				Progress.Value = Item.Progress;
			} else if (e.PropertyName == "IconFile") {
				Icon.Image = Item.IconFile != null ? NSImage.ImageNamed (Item.IconFile) : null;
			} else if (e.PropertyName == "IsInProgress") {
				Spinning = Item.IsInProgress;
			} else if (e.PropertyName == "DisableMouseOver") {
				DisableMouseOver = Item.DisableMouseOver;
			} else if (e.PropertyName == "DisableClick") {
				DisableClick = Item.DisableClick;

			}
		}

		public event EventHandler Clicked;

		public virtual void OnPropertyChanged (string propertyName)
		{
			var changed = PropertyChanged;
			if (changed != null) {
				changed (this, new PropertyChangedEventArgs (propertyName));
			}
		}
	}
}
