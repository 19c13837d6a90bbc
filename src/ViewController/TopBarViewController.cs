/*
 * Controller for the top bar loaded from the TopBarView nib. Clicking settings in its view toggles
 * the main window's settings panel. The settings button is tinted blue while that panel is shown
 * and plain otherwise. Every constructor runs Initialize.
 */
using System;

using Foundation;
using AppKit;
using GUI.Mac;

namespace ViewController
{
	[Register ("TopBarViewController")]
	public class TopBarViewController : NSViewController
	{
		#region Constructors
		// Called when created from unmanaged code
		public TopBarViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TopBarViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public TopBarViewController () : base ("TopBarView", NSBundle.MainBundle)
		{
			Initialize ();
		}

        void Initialize()
        {
            // The focus ring change and click wiring happen only when View is non-null, but the
            // visibility subscription below is made either way.
            if (View != null)
            {
                SettingsButton.FocusRingType = NSFocusRingType.None;
                View.SettingsClick += (object sender, EventArgs e) =>
                {
                    // Each click flips the current setting rather than setting a fixed value.
                    MainWindowController.Instance.ShowSettings = !MainWindowController.Instance.ShowSettings;
                };
            }

            MainWindowController.Instance.SettingsVisibilityChanged += (object sender, bool e) =>
            {
                var image = NSImage.ImageNamed("header_icon_settings");

                // The icon is reloaded on every change so hiding settings restores the untinted
                // image.
                SettingsButton.Image = e ? Util.ImageHelper.TintImage(image, Util.ColorHelper.BLUE_COLOR) : image;
            };
        }

		#endregion

		//strongly typed view accessor
		public new TopBarView View {
			get {
				// The cast throws if the loaded view is not a TopBarView.
				return (TopBarView)base.View;
			}
		}

		[Outlet]
		NSButton SettingsButton { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Disposes the outlet's managed wrapper and clears it, so later access sees null.
			if (SettingsButton != null) {
				SettingsButton.Dispose ();
				SettingsButton = null;
			}
		}
	}
}
