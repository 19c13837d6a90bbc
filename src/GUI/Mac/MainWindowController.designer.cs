using Foundation;

namespace GUI.Mac
{
	partial class MainWindowController
	{
		[Outlet]
		AppKit.NSView contentView { get; set; }

		[Outlet]
		AppKit.NSView divider { get; set; }

		[Outlet]
		UI.AppLightBox lightBox { get; set; }

		[Outlet]
		AppKit.NSView sideView { get; set; }

		[Outlet]
		AppKit.NSView toolbarView { get; set; }

		[Outlet]
		AppKit.NSView updateBox { get; set; }

		[Outlet]
		UI.TouchBlockView updateOverlay { get; set; }

		[Outlet]
		View.ProgressBarView updateProgressBar { get; set; }

		[Outlet]
		AppKit.NSTextField updateSubtitle { get; set; }

		[Outlet]
		AppKit.NSTextField updateTitle { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (contentView != null) {
				contentView.Dispose ();
				contentView = null;
			}

			if (lightBox != null) {
				lightBox.Dispose ();
				lightBox = null;
			}

			if (sideView != null) {
				sideView.Dispose ();
				sideView = null;
			}

			if (toolbarView != null) {
				toolbarView.Dispose ();
				toolbarView = null;
			}

			if (updateBox != null) {
				updateBox.Dispose ();
				updateBox = null;
			}

			if (updateOverlay != null) {
				updateOverlay.Dispose ();
				updateOverlay = null;
			}

			if (updateProgressBar != null) {
				updateProgressBar.Dispose ();
				updateProgressBar = null;
			}

			if (updateSubtitle != null) {
				updateSubtitle.Dispose ();
				updateSubtitle = null;
			}

			if (updateTitle != null) {
				updateTitle.Dispose ();
				updateTitle = null;
			}

			if (divider != null) {
				divider.Dispose ();
				divider = null;
			}
		}
	}
}
