// WARNING
//
// This file has been generated automatically by Xamarin Studio
// from the outlets and
// actions declared in your X.cs file. 
// It will be overwritten if I need to regenerate these partial classes.
// Make changes to the .cs file instead.
//
using Foundation;

namespace ViewController
{
	partial class PaywallSlideUpViewController
	{
		[Outlet]
		global::View.ClickView TopBar { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (TopBar != null) {
				TopBar.Dispose ();
				TopBar = null;
			}
		}
	}
}
