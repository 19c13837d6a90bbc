/*
 * Popup panel showing an icon, a bold title, a separator, a wrapped message, a close cross and an
 * optional action button, drawn over three stretched background images. Create keeps at most one
 * popup made through it, removing the previous one first. Layout stacks the parts downward in
 * flipped coordinates, sets the frame height to fit the content, and then stretches the
 * backgrounds to that height. ShowFromView adds the popup to the window's content view, lays it
 * out, and places it against the anchor view.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;
using UI;
using Util;
using Style;

namespace View
{
    public class PopupView : NSView
    {
        string Title;
        string Message;
        string ButtonTitle;
        NSImage IconImage;

        /// <summary>
        /// The last popup returned by Create, so a new one can replace it.
        /// </summary>
        static PopupView Instance;

        NSTextField Label;
        NSTextField Content;
        NSImageView BgTop;
        NSImageView BgMiddle;
        NSImageView BgBottom;
        NSImageView Icon;
        AppButton ActionButton;
        NSButton Cross;
        NSBox Line;

        /// <summary>
        /// 27 serves as the height of the top background, the size of the icon and cross, and their
        /// top offset.
        /// </summary>
        const float TopSection = 27f;
        const float BottomSection = 16f;

        #region Constructors

        // Called when created from unmanaged code
        public PopupView (IntPtr handle) : base (handle)
        {
        }

        public PopupView (NSCoder coder) : base (coder)
        {
        }

        #endregion

        /// <summary>
        /// Like the other public constructors, this one does not call Initialize. Nib loading sets
        /// the popup up through AwakeFromNib instead.
        /// </summary>
        public PopupView (NSObjectFlag t) : base (t)
        {
        }

        /// <summary>
        /// The fields must be set before Initialize, which reads them into the subviews.
        /// </summary>
        PopupView (string title, string message, NSImage icon, string button = null)
        {
            Title = title;
            Message = message;
            ButtonTitle = button;
            IconImage = icon;

            Initialize ();
        }

        public static PopupView Create (string title, string message, NSImage icon, string button = null)
        {
            // The previous popup is removed without calling Dismiss, so its Closed event is not
            // raised.
            if (Instance != null) {
                Instance.RemoveFromSuperview ();
                Instance = null;
            }

            return Instance = new PopupView (title, message, icon, button);
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            Initialize ();
        }

        void Initialize ()
        {
            // Width is fixed at 311. The height of 1000 is only a starting value that Layout
            // replaces with the fitted height.
            Frame = new CGRect (0, 0, 311, 1000);

            BgTop = new NSImageView ();
            BgTop.ImageScaling = NSImageScale.AxesIndependently;
            AddSubview(BgTop);
            BgTop.Image = NSImage.ImageNamed ("pop_bg_top");

            BgBottom = new NSImageView ();
            BgBottom.ImageScaling = NSImageScale.AxesIndependently;
            AddSubview(BgBottom);
            BgBottom.Image = NSImage.ImageNamed ("pop_bg_bottom");

            BgMiddle = new NSImageView ();
            BgMiddle.ImageScaling = NSImageScale.AxesIndependently;
            AddSubview(BgMiddle);
            BgMiddle.Image = NSImage.ImageNamed ("pop_bg_center");

            Icon = new NSImageView ();
            AddSubview(Icon);
            Icon.Image = IconImage;

            Label = new NSTextField () { Bordered = false, Editable = false };
            AddSubview(Label);
            Label.StringValue = Title;
            Label.Font = NSFont.BoldSystemFontOfSize (15);

            Line = new NSBox () { BoxType = NSBoxType.NSBoxSeparator };
            AddSubview(Line);

            Content = new NSTextField () { Bordered = false, Editable = false, LineBreakMode = NSLineBreakMode.ByWordWrapping };
            if (VersionHelper.IsElCapitanOrHigher ())
                Content.MaximumNumberOfLines = 20;
            AddSubview(Content);
            Content.StringValue = Message;
            Content.Font = NSFont.SystemFontOfSize (14);

            // size to fit
            Content.StringValue = Content.StringValue;

            Cross = new NSButton () { ImagePosition = NSCellImagePosition.ImageOnly, Image = NSImage.ImageNamed ("button_plain_cross"), Bordered = false };
            Cross.Activated += delegate {
                Dismiss ();
            };
            AddSubview(Cross);

            // The action button exists only when a button title was passed. A click raises Action
            // first and then dismisses.
            if (ButtonTitle != null) {
                ActionButton = new ActionButton (new Model.ContentButtonViewModel { Title = ButtonTitle, Clicked = () => {
                        if (Action != null)
                            Action (this, null);
                        Dismiss ();
                    } 
                });
                AddSubview(ActionButton);
            }
        }

        public override void Layout ()
        {
            base.Layout ();

            // For example, the icon sits at (25, 27) with size 27, and the cross x is 311 − 27 −
            // 25 = 259.
            Icon.Frame = new CGRect (25, TopSection, TopSection, TopSection);
            Cross.Frame = new CGRect (Frame.Width - TopSection - 25, TopSection, TopSection, TopSection);

            Label.SizeToFit ();
            // Label width is Frame.Width - iconMaxX - 10 - 25; with width 311 and icon max X 52
            // that gives 224.
            Label.Frame = new CGRect (Icon.Frame.GetMaxX () + 10, Icon.Frame.GetMidY () - Label.Frame.Height / 2, Frame.Width - Icon.Frame.GetMaxX () - 10 - 25, Label.Frame.Height);

            // Measures the wrapped message at the content width of 311 − 50 = 261, with a bound of
            // 10000 so the height is not clipped.
            var size = Content.Cell.CellSizeForBounds (new CGRect (0, 0, Frame.Width - 50, 10000));

            // The separator y is the icon's max Y of 54 plus 12, which is 66. The content starts
            // 12 below the separator.
            Line.Frame = new CGRect (25, Icon.Frame.GetMaxY () + 12, Frame.Width - 50, Line.Frame.Height);
            Content.Frame = new CGRect (25, Line.Frame.GetMaxY () + 12, Frame.Width - 50, size.Height);

            // if this is licence error button
            if (ActionButton != null) {

                var buttonWidth = 150;
                // A 150-wide button is centered: 311 / 2 − 75 = 80.5. The frame height ends 25
                // below the button.
                ActionButton.Frame = new CGRect (Frame.Width / 2 - buttonWidth / 2, Content.Frame.GetMaxY () + 15, buttonWidth, 40);

                var Height = ActionButton.Frame.GetMaxY () + 25;
                Frame = new CGRect (Frame.Location.X, Frame.Location.Y, Frame.Width, Height);

            } else {

                var Height = Content.Frame.GetMaxY () + 25;
                Frame = new CGRect (Frame.Location.X, Frame.Location.Y, Frame.Width, Height);

            }

            // With a height of 200, the top band covers 0–27, the bottom band 184–200, and the
            // middle band fills 27–184.
            BgTop.Frame = new CGRect (0, 0, Frame.Width, TopSection);
            BgBottom.Frame = new CGRect (0, Frame.Height - BottomSection, Frame.Width, BottomSection);
            BgMiddle.Frame = new CGRect (0, BgTop.Frame.GetMaxY (), Frame.Width, BgBottom.Frame.GetMinY () - BgTop.Frame.GetMaxY ());
        }

        public event EventHandler Closed;
        public event EventHandler Action;

        /// <summary>
        /// Closed is raised after the popup has left its superview.
        /// </summary>
        public void Dismiss ()
        {
            RemoveFromSuperview ();
            if (Closed != null)
                Closed (this, null);
        }
            
        /// <summary>
        /// Flipped coordinates make y grow downward, which the top-down stacking in Layout relies
        /// on.
        /// </summary>
        public override bool IsFlipped {
            get {
                return true;
            }
        }

        public void ShowFromView (NSView view, NSWindow window)
        {
            var overlay = window.ContentView;
            // The anchor point is the middle of the view's min-Y edge, converted into content-view
            // coordinates.
            var point = view.Superview.ConvertPointToView (new CGPoint (view.Frame.GetMidX (), view.Frame.GetMinY ()), window.ContentView);

            overlay.AddSubview (this);
            // Layout is called directly so the fitted height is known before the frame is
            // positioned. The right edge ends 50 points past the anchor point.
            Layout ();
            Frame = new CGRect (point.X - Frame.Width + 50, point.Y - Frame.Height, Frame.Width, Frame.Height);
        }
    }
}
