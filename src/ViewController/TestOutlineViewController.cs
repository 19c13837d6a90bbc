/*
 * Defines a view controller loaded from the TestOutlineView nib, with an outline view outlet and a
 * nested list item type whose Title raises a change notification when it changes. Its layout hooks
 * and Initialize have empty bodies.
 */
using System;

using Foundation;
using AppKit;
using Util;

namespace ViewController
{
    [Register ("TestOutlineViewController")]
	public class TestOutlineViewController : NSViewController, IViewControllerDisplayer
	{
		public class Item : Engine.Mac.BaseListItem
		{
			string title;
			public string Title {
				get { 
					return title; 
				}
				set { 
					if (title == value) {
						return;
					}
					title = value;
					OnPropertyChanged ("Title");
				}
			}
		}

        #region Constructors

        // Called when created from unmanaged code
		public TestOutlineViewController(IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
		public TestOutlineViewController(NSCoder coder) : base (coder)
        {
        }
        
        // Call to load from the XIB/NIB file
		public TestOutlineViewController () : base ("TestOutlineView", NSBundle.MainBundle)
		{
			
		}

		void Initialize ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}

		[Outlet]
		NSOutlineView OutlineView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// The outline view is disposed and the outlet set to null, so no reference to the
			// released native view remains.
			if (OutlineView != null) {
				OutlineView.Dispose ();
				OutlineView = null;
			}
		}

		#endregion

		public void PrepareLayout ()
		{
		}

		public void PrepareToRemoveLayout ()
		{
			
		}

		public new TestOutlineView View {
			get {
				// The cast throws if the loaded view is not a TestOutlineView.
				return (TestOutlineView)base.View;
			}
        }
	}
}
