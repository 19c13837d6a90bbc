/*
 * A text input built on AppTextField that draws its own rounded, bordered white background and
 * reports the Return key through ReturnAction. Styling happens in Initialize, which runs from the
 * placeholder constructor in code or from AwakeFromNib when the view is loaded from a nib. The
 * handle constructor applies no styling.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using UI;
using ObjCRuntime;
using Extensions;
using Util;

namespace GUI.Mac
{
    [Register("TextBox")]
    public class TextBox : AppTextField
    {
        /// <summary>
        /// Raised with null event args each time Return is pressed.
        /// </summary>
        public EventHandler ReturnAction;

        [Export("initWithCoder:")]
        public TextBox(NSCoder coder) : base(coder)
        { }

        public TextBox(IntPtr handle) : base(handle)
        { }

        public TextBox(string placeholder, bool secure) : base(placeholder, secure)
        {
            Initialize();
        }

        /// <summary>
        /// Needs at least one existing subview, because the backing view is inserted below
        /// Subviews[0]. The field's own layer is cleared so that only the backing view's colour,
        /// 1pt #e5e5e5 border and 5pt corner radius show.
        /// </summary>
        private void Initialize()
        {
            Layer.BackgroundColor = NSColor.Clear.CGColor;
            Layer.CornerRadius = 0;

            var back = new NSView{WantsLayer = true};
            AddSubview(back, NSWindowOrderingMode.Below, Subviews[0]);
            back.BuildConstraint().FillParentAndBuild();
            back.Layer.BorderColor = NSColor.Clear.FromHex("#e5e5e5").CGColor;
            back.Layer.BorderWidth = 1;
            back.Layer.CornerRadius = 5;
            back.Layer.BackgroundColor = NSColor.White.CGColor;

            TextFont = NSFont.SystemFontOfSize(13);
            SecureFont = NSFont.SystemFontOfSize(13);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Initialize();
        }

        /// <summary>
        /// Returns false for every command, including Return, so the text view still performs its
        /// normal handling after ReturnAction has run.
        /// </summary>
        [Export("control:textView:doCommandBySelector:")]
        public bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
        {
            if (commandSelector == (new Selector("insertNewline:")))
            {
                if (ReturnAction != null)
                    ReturnAction(this, null);
            }
            return false;
        }

    }
}
