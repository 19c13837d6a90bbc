/*
 * A TouchBlockView subclass that is registered with the Objective-C runtime so nibs can create it
 * by name. Both of its constructors call an empty Initialize.
 */
using System;
using Foundation;
using UI;
using AppKit;

namespace ViewController
{
    [Register("PaywallSlideUpView")]
    public class PaywallSlideUpView : TouchBlockView
    {
		public PaywallSlideUpView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public PaywallSlideUpView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
    }
}
