/*
 * A text field that acts as a clickable link: it raises Clicked when the mouse is released, unless
 * the control is disabled.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace GUI.Mac
{
    [Register("LinkButton")]
    public class LinkButton : NSTextField
    {
        public LinkButton(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public LinkButton(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }


        public event EventHandler Clicked;

        /// <summary>
        /// The base handling runs first, so the default mouse-up behaviour still happens even when
        /// the control is disabled and no event is raised.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);
            if (!Enabled)
                return;
            // Listeners receive null event args, not EventArgs.Empty.
            if (Clicked != null)
                Clicked(this, null);
        }
    }
}
