/*
 * An NSView registered for Interface Builder holds outlets for the page's title, subtitle, content
 * area, button container and stack, tip icon and tip message, which a controller fills in. Both
 * constructors run Initialize, which does nothing. ReleaseDesignerOutlets disposes each outlet
 * that is set and then nulls it, so a second call skips those outlets.
 */
namespace ViewController
{
	using System;
	using AppKit;
    using Foundation;
    using View;
    using Model;

    using Mindscape.Raygun4Net;
    using Util;

    /// <summary>
    /// The registered name is how the Objective-C runtime and nib loading find this class.
    /// </summary>
    [Register ("ContentPageView")]
	public class ContentPageView : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ContentPageView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ContentPageView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// This can be called by other constructors
		void Initialize ()
		{
		}

		#endregion

        [Outlet]
        public NSView ButtonContainer { get; set; }

        [Outlet]
        public NSView ContentView { get; set; }

        [Outlet]
        public NSTextField Subtitle { get; set; }

        [Outlet]
        public NSTextField Title { get; set; }

        [Outlet]
        public NSTextField TipMessage { get; set; }

        [Outlet]
        public NSImageView TipIcon { get; set; }

        [Outlet]
        public NSView ButtonStack { get; set; }

        /// <summary>
        /// The outlets are disposed one by one and cleared, so no disposed object stays reachable
        /// through a property.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (Title != null) {
                Title.Dispose ();
                Title = null;
            }

            if (Subtitle != null) {
                Subtitle.Dispose ();
                Subtitle = null;
            }

            if (ContentView != null) {
                ContentView.Dispose ();
                ContentView = null;
            }

            if (ButtonContainer != null) {
                ButtonContainer.Dispose ();
                ButtonContainer = null;
            }

            if (ButtonStack != null) {
                ButtonStack.Dispose ();
                ButtonStack = null;
            }

            if (TipMessage != null) {
                TipMessage.Dispose ();
                TipMessage = null;
            }

            if (TipIcon != null) {
                TipIcon.Dispose ();
                TipIcon = null;
            }
        }
    }
}
