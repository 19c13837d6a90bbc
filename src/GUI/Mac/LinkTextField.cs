/*
 * A non-editable-looking text field that shows the arrow cursor over its whole area instead of the
 * usual text cursor.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace GUI.Mac
{
    [Register("LinkTextField")]
    public class LinkTextField : NSTextField
    {
        [Export("initWithCoder:")]
        public LinkTextField(NSCoder coder) : base(coder)
        { }

        public LinkTextField(IntPtr handle) : base(handle)
        { }

        /// <summary>
        /// The base method is not called, so this single rect is the only cursor rect added.
        /// </summary>
        public override void ResetCursorRects()
        {
            AddCursorRect(Bounds, NSCursor.ArrowCursor);
        }
    }
}
