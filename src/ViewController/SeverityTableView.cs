using System;

using AppKit;
using CoreGraphics;

namespace ViewController
{
	/// <summary>
	/// Registered name must match the class used in the SeverityTableView XIB.
	/// </summary>
	[Foundation.Register ("SeverityTableView")]
	public class SeverityTableView : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SeverityTableView (IntPtr handle) : base (handle)
		{
			// Both native constructors run the same setup so views from code and from a XIB behave
			// alike.
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Foundation.Export ("initWithCoder:")]
		public SeverityTableView (Foundation.NSCoder coder) : base (coder)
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
