using Foundation;
using AppKit;

namespace GUI.Mac {
	public partial class GenericConfirmListController<T>
	{
		[Outlet]
		AppKit.NSView ButtonStack { get; set; }

		[Outlet]
		AppKit.NSTextField Message { get; set; }

		[Outlet]
		AppKit.NSTableView TableView { get; set; }

		[Outlet]
		AppKit.NSTextField Title { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (Title != null) {
				Title.Dispose ();
				Title = null;
			}

			if (Message != null) {
				Message.Dispose ();
				Message = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (ButtonStack != null) {
				ButtonStack.Dispose ();
				ButtonStack = null;
			}
		}
	}
}
