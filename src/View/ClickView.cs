/*
 * NSView usable from Interface Builder that raises Clicked on mouse-down and dims to 85% opacity
 * while the pointer is over it.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using System;

namespace View
{
    [Register("ClickView")]
    public class ClickView : NSView
    {
        public ClickView(System.IntPtr handle) : base(handle)
        {
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Mouse-up is deliberately swallowed; the click fires on mouse-down.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
        }

        public override void MouseDown(NSEvent theEvent)
        {
            if (Clicked == null) return;
            // Passes null as the event arguments, so handlers must not rely on them.
            Clicked(this, null);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            AlphaValue = (nfloat)0.85f;
            base.MouseEntered(theEvent);
        }
        public override void MouseExited(NSEvent theEvent)
        {
            AlphaValue = (nfloat)1f;
            base.MouseExited(theEvent);
        }

        /// <summary>
        /// Replaces every tracking area with one covering the current bounds, so hover dimming
        /// still matches the view after it is resized. ActiveAlways keeps it working while the
        /// window is inactive.
        /// </summary>
        public override void UpdateTrackingAreas()
        {
            foreach (var item in TrackingAreas())
            {
                RemoveTrackingArea(item);
            }

            var trackingArea = new NSTrackingArea(this.Bounds,
                                                  (NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited),
                                                  this, new NSDictionary{ });
            this.AddTrackingArea(trackingArea);
        }
    }
}
