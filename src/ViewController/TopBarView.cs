/*
 * Raises SettingsClick when the nib sends the settingsButtonClick: action; Initialize and
 * ReleaseDesignerOutlets do nothing.
 */
using System;

namespace ViewController
{
	using AppKit;
	using Extensions;
	using Foundation;
	using GUI.Mac;
	using Model;
	using Utilizr;
	using View;
	using ObjCRuntime;

	[Register("TopBarView")]
	public class TopBarView : NSView
	{

		public TopBarView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public TopBarView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		public event EventHandler SettingsClick;

		void Initialize ()
		{

		}

		[Action ("settingsButtonClick:")]
		void settingsButtonClick (NSObject sender)
		{
			// With no subscribers the click is ignored; otherwise the event is raised with null
			// arguments.
			if (SettingsClick == null) {
				return;
			}
			SettingsClick (this, null);
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
