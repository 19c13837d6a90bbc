/*
 * Rounded AppKit button driven by a ContentButtonViewModel: assigning Model subscribes to its
 * PropertyChanged and redraws through Refresh on every change. Clicks surface two ways: the
 * control's Activated runs the model's Clicked action, and MouseUp raises the Clicked event, which
 * also serves buttons without a model; both are suppressed while the model is disabled. Initialize
 * runs from the model constructor or from AwakeFromNib and sets the font, the corner radius and a
 * window backing-properties observer.
 */
using System;
using Foundation;
using AppKit;
using System.ComponentModel;
using Style;
using Engine.Mac;
using Util;
using CoreGraphics;
using CoreFoundation;
using UI;

namespace View
{
	[Register("ActionButton")]
	public class ActionButton : AppButton
	{
		public event EventHandler Clicked;

		[Export("initWithCoder:")]
		public ActionButton(NSCoder coder) : base(coder)
		{
		}

		public ActionButton(IntPtr handle) : base(handle)
		{
			
		}

		public ActionButton(Model.ContentButtonViewModel model) : base(model.Title)
		{
			Initialize();
			this.Model = model;
		}

		private Model.ContentButtonViewModel _model;

        public Model.ContentButtonViewModel Model
		{
			get { return _model; }
			set
			{
				// Unwire old model
				if(_model != null)
					_model.PropertyChanged -= _model_PropertyChanged;

				_model = value;
				_model.PropertyChanged += _model_PropertyChanged;

				Refresh();

				// The handler reads the current model, so it is attached once however often the
				// model is reassigned.
				base.Activated -= _model_Activated;
				base.Activated += _model_Activated;
			}
		}

		private void _model_Activated(object sender, EventArgs e)
		{
			if (!_model.Disabled)
				_model.Clicked?.Invoke();
		}

		private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Clicked is raised only when the button is enabled and no model, or a model that is not
		/// disabled, is set.
		/// </summary>
		public override void MouseUp(NSEvent theEvent)
		{
			base.MouseUp(theEvent);

			if (!this.Enabled)
				return;

			// A null model counts as enabled, so nib-created buttons without a model still raise
			// Clicked.
			if (_model == null || !_model.Disabled)
				Clicked?.Invoke(this, null);
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Initialize();
		}

		private void Initialize()
		{
			this.CornerRadius = 5;

			// Medium weight is requested only on El Capitan or later; older systems get the
			// regular system font.
			if (Util.VersionHelper.IsElCapitanOrHigher())
				this.Font = NSFont.SystemFontOfSize(15, NSFontWeight.Medium);
			else
				this.Font = NSFont.SystemFontOfSize(15);

			this.Title = Title;

			BackingPropertiesObserver = NSWindow.Notifications.ObserveDidChangeBackingProperties((sender, e) =>
			{
				// After a short delay the colour is set to black and back so the button redraws
				// its background after the window's backing properties, such as its scale, change.
				DispatchQueue.CurrentQueue.DispatchAfter(new DispatchTime(DispatchTime.Now, TimeSpan.FromSeconds(0.05)), () =>
				{
					var backgroundColor = this.BackgroundColor;
					this.BackgroundColor = Color.Black;
					this.BackgroundColor = backgroundColor;
				});
			});
		}

		NSObject BackingPropertiesObserver;
		protected override void Dispose(bool disposing)
		{
			// The observer is held by the notification centre, so it is removed with the button.
			BackingPropertiesObserver?.Dispose();
			base.Dispose(disposing);
		}

		private void Refresh()
		{
			if (Model == null)
				return;

			this.Title = Model.Title;

			if (Model.Disabled)
			{
				// All three colours match when disabled, so hovering or pressing shows no visual
				// change.
				this.BackgroundColor = Model.DisabledColor;
				this.BackgroundActiveColor = Model.DisabledColor;
				this.HighlightColor = Model.DisabledColor;
				this.Cursor = NSCursor.OperationNotAllowedCursor;
				this.Window?.InvalidateCursorRectsForView(this);
			}
			else
			{
				this.BackgroundColor = Model.BackgroundColor;
				// The active and highlight colours reuse the background colour at alpha 0.9 and
				// 0.8, so the button dims slightly while it is being interacted with.
				this.BackgroundActiveColor = Color.FromNSColor(Model.BackgroundColor.ToNSColor().ColorWithAlphaComponent(0.9f));
				this.HighlightColor = Color.FromNSColor(Model.BackgroundColor.ToNSColor().ColorWithAlphaComponent(0.8f));
				this.Cursor = NSCursor.PointingHandCursor;
				this.Window?.InvalidateCursorRectsForView(this);
			}

			if (Model.ShowDisclosure)
			{
				this.Image = NSImage.ImageNamed("button_icon_arrow");
				// Image after text
				this.ImagePosition = NSCellImagePosition.ImageRight;
			}
			else
			{
				this.Image = null;
			}
		}
	}
}
