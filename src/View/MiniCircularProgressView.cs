/*
 * Builds a small composite view entirely in code: a progress ring, a value label centred over it
 * and a title label beneath, all exposed as properties so an owner can set text and ring values
 * directly.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;
using Extensions;

namespace View
{
    /// <summary>
    /// A 44-point ring with its value centred inside it and a small title 3 points below. The
    /// intrinsic size of 44 × 63 leaves room for the 44-point ring, the 3-point gap and the
    /// 16-point title.
    /// </summary>
    [Register("MiniCircularProgressView")]
    public class MiniCircularProgressView : NSView
    {
        public MiniCircularProgressView()
        {
            // Only this constructor and AwakeFromNib build the subviews; the coder and handle
            // constructors leave that to AwakeFromNib when the view comes from a nib.
            this.Initialize();
        }
        public MiniCircularProgressView(NSCoder coder) : base(coder)
        {
        }
        public MiniCircularProgressView(IntPtr handle) : base(handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.Initialize();
        }


        public CircularProgressView Progress { get; private set; }
        public NSTextField Content { get; private set; }
        public NSTextField Title { get; private set; }


        private void Initialize()
        {
            Progress = new CircularProgressView();
            AddSubview(Progress);
            // The ring is pinned to the top at a fixed 44-point height; the title's vertical
            // constraint below is measured from this ring, so the ring must be added first.
            Progress.BuildConstraint().H().FillParent().V().Height(44).TopSpace(0).Build();

            Content = new NSTextField() { Bordered = false, Alignment = NSTextAlignment.Center, WantsLayer = true, Editable = false, DrawsBackground = false };
            // Content is a subview of the ring, not of this view, so its centring constraints
            // resolve against the ring itself.
            Progress.AddSubview(Content);
            Content.BuildConstraint().H().Center().V().Center().Build();
            Content.Font = NSFont.SystemFontOfSize(12);

            Title = new NSTextField() { Bordered = false, Alignment = NSTextAlignment.Center, WantsLayer = true, Editable = false, DrawsBackground = false };
            // The clear layer background lets the ring and the parent's colour show behind the
            // title text.
            Title.Layer.BackgroundColor = NSColor.Clear.CGColor;
            AddSubview(Title);
            Title.BuildConstraint().H().FillParent().V().TopSpace(3, Progress).Height(16).Build();
            Title.Font = NSFont.SystemFontOfSize(8);
        }

        public override CGSize IntrinsicContentSize
        {
            get
            {
                return new CGSize(44, 63);
            }
        }
    }
}
