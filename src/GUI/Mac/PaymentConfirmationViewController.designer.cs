using Foundation;

namespace GUI.Mac
{
	partial class PaymentConfirmationViewController
	{
		[Outlet]
		AppKit.NSTextField BulletMessage { get; set; }

		[Outlet]
		AppKit.NSTextField BulletTitle { get; set; }

		[Outlet]
		View.ActionButton StartButton { get; set; }

		[Outlet]
		AppKit.NSTextField Subtitle { get; set; }

		[Outlet]
		AppKit.NSTextField Title { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (Subtitle != null) {
				Subtitle.Dispose ();
				Subtitle = null;
			}

			if (Title != null) {
				Title.Dispose ();
				Title = null;
			}

			if (BulletTitle != null) {
				BulletTitle.Dispose ();
				BulletTitle = null;
			}

			if (BulletMessage != null) {
				BulletMessage.Dispose ();
				BulletMessage = null;
			}

			if (StartButton != null) {
				StartButton.Dispose ();
				StartButton = null;
			}
		}
	}
}
