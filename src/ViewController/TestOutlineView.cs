using System;
using Foundation;
using AppKit;

namespace ViewController
{
	/// <summary>
	/// Plain view registered for the test outline nib; both native construction paths share
	/// Initialize.
	/// </summary>
	[Register ("TestOutlineView")]
	public class TestOutlineView : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public TestOutlineView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TestOutlineView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
	}
}
