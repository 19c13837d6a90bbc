/*
 * An NSView subclass registered under its own name, running an empty Initialize from both its
 * handle and coder constructors.
 */
using AppKit;
using Foundation;

namespace ViewController
{
	using System;

	[Register ("GenericView")]
	public class GenericView : NSView
	{
		public GenericView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public GenericView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{

		}
	}
}
