/*
 * A clip view registered for Interface Builder whose IsFlipped always returns true, putting the
 * origin at the top-left so content lays out downward.
 */
using System;

using Foundation;
using AppKit;

namespace View
{
    [Register ("NSClipViewFlipped")]
    public class NSClipViewFlipped : NSClipView
    {
        public NSClipViewFlipped(IntPtr handle) : base(handle) {
        }

		public override bool IsFlipped {
            get {
                return true;
            }
        }
    }
}
