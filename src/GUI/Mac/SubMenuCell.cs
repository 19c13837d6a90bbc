/*
 * Table cell view for a sub-item row bound to a SubMenuItem. Assigning Item sets the title and
 * icon once and hooks the item's PropertyChanged; after that, every change reruns UpdateState to
 * refresh the active background and the loading spinner. Mouse-up events become CellClicked or
 * CellDoubleClicked with the current item, and hovering bolds the title and dims the cell. The
 * static Cursor and DisableMouseOver are shared by all sub-item cells and are switched from
 * outside while a scan runs.
 */
using Foundation;
using AppKit;
using System;
using System.ComponentModel;
using Model;
using Util;
using Extensions;

namespace GUI.Mac
{
    [Register("SubMenuCell")]
    public class SubMenuCell : NSTableCellView
    {
        private SubMenuItem _Item;

        [Outlet]
        NSProgressIndicator Progress {get;set;}

        [Outlet]
        NSImageView Icon {get;set;}

        [Outlet]
        NSTextField Title {get;set;}

        public event EventHandler<SubMenuItem> CellClicked;
        public event EventHandler<SubMenuItem> CellDoubleClicked;

        /// <summary>
        /// Backing field for the shared cursor, starting as the pointing hand. Every SubMenuCell
        /// reads it in ResetCursorRects.
        /// </summary>
        static NSCursor _Cursor = AppKit.NSCursor.PointingHandCursor;
        public static NSCursor Cursor {
            get { return _Cursor;}
            set { _Cursor = value;}
        }

        /// <summary>
        /// When true, MouseEntered leaves the title and opacity alone for all sub-item cells.
        /// </summary>
        public static bool DisableMouseOver {get;set;}

        public NSTextField TitleView {
            get {
                return Title;
            }
        }

        /// <summary>
        /// Checked before a handler is attached, so a reused cell does not get a second
        /// subscription.
        /// </summary>
        public bool HasClickHandler {
            get {
                return CellClicked != null;
            }
        }

        public bool HasDoubleClickHandler {
            get {
                return CellDoubleClicked != null;
            }
        }

        /// <summary>
        /// Unsubscribing from the previous item before switching keeps a reused cell from updating
        /// for an item it no longer shows. A null value only unsubscribes, and the title and icon
        /// keep their last content.
        /// </summary>
        public virtual SubMenuItem Item{
            get{ return _Item;}
            set{
                if (_Item!=null)
                {
                    _Item.PropertyChanged -= HandlePropertyChangedEventHandler;
                }
                _Item = value;
                if (_Item != null)
                {
                    _Item.PropertyChanged += HandlePropertyChangedEventHandler;
                    // Title and icon are set only here, not in UpdateState, so later changes to
                    // Item.Title or Item.Icon do not appear until Item is assigned again.
                    Title.StringValue = Item.Title;
                    // Item.Icon is used as an image name looked up among the app's named images.
                    Icon.Image = NSImage.ImageNamed(Item.Icon);
                    UpdateState ();
                }
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public SubMenuCell (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SubMenuCell (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // Requires a layer-backed cell, since Layer is used without a null check here and in
            // UpdateState.
            Layer.BackgroundColor = NSColor.Clear.CGColor;
            Title.TextColor = Style.Color.ParseHex ("#ffffff").ToNSColor ();
            // On El Capitan or later, a CIColorControls filter with inputBrightness set to 1.0 is
            // applied to the spinner's content to brighten it.
            if (VersionHelper.IsElCapitanOrHigher ())
            {
                var brightnessFilter = CoreImage.CIFilter.FromName ("CIColorControls");
                brightnessFilter.SetDefaults ();
                brightnessFilter.SetValueForKey (Foundation.NSNumber.FromFloat(1.0f), new NSString("inputBrightness"));
                Progress.ContentFilters = new [] { brightnessFilter };
            }
        }

        private void UpdateState ()
        {
            // Active rows get the blue fill, and other rows stay transparent.
            Layer.BackgroundColor = Item.Active ? ColorHelper.BLUE_COLOR.CGColor : NSColor.Clear.CGColor;

            if (Item.IsLoading)
            {
                Progress.StartAnimation (this);
                Progress.Hidden = false;
                // While loading, the icon moves from 12 to 35 points from the leading edge,
                // leaving room for the spinner.
                Icon.GetLeadingConstraint ().Constant = 35;
            }
            else
            {
                Progress.StopAnimation (this);
                Progress.Hidden = true;
                Icon.GetLeadingConstraint ().Constant = 12;
            }
        }

        void HandlePropertyChangedEventHandler (object sender, PropertyChangedEventArgs e)
        {
            // Any property change, whatever its name, triggers a full UpdateState.
            UpdateState ();
        }

        /// <summary>
        /// This override is empty, so the base mouse-down handling is skipped and clicks are
        /// handled only in MouseUp.
        /// </summary>
        public override void MouseDown (NSEvent theEvent)
        {
        }

        public override void MouseUp (NSEvent theEvent)
        {
            base.MouseUp (theEvent);
            // A double click produces two mouse-ups, counted 1 and then 2, so it raises
            // CellClicked followed by CellDoubleClicked. Higher counts raise nothing.
            if (theEvent.ClickCount == 1)
            {
                if (CellClicked!=null)
                {
                    CellClicked (this, Item);
                }
            }
            else if (theEvent.ClickCount == 2)
            {
                if (CellDoubleClicked!=null)
                {
                    CellDoubleClicked(this, Item);
                }
            }
        }

        public override void MouseEntered (NSEvent theEvent)
        {
            if (!DisableMouseOver)
            {
                // Rebuilds the same text, font and alignment in bold, and drops opacity to 0.9 as
                // hover feedback.
                Title.AttributedStringValue = new AttributedString (
                    new Util.AttributedSpan (Title.StringValue, AttributedSpan.SpanStyle.Bold)
                    ).ToAttributedString (Title.Font, Title.Alignment);
                AlphaValue = 0.9f;
            }

            base.MouseEntered (theEvent);
        }

        public override void MouseExited (NSEvent theEvent)
        {
            // Restores full opacity and normal weight unconditionally, undoing the hover styling
            // whether or not it was applied.
            AlphaValue = 1.0f;
            Title.AttributedStringValue = new AttributedString (
                new Util.AttributedSpan (Title.StringValue, AttributedSpan.SpanStyle.Normal)
                ).ToAttributedString (Title.Font, Title.Alignment);
            base.MouseExited (theEvent);
        }

        public override void UpdateTrackingAreas ()
        {
            // Removes every existing area before adding one sized to the current Bounds, so size
            // changes never leave stale or duplicate areas.
            foreach (var ta in TrackingAreas ()) {
                RemoveTrackingArea (ta);
            }
            // ActiveAlways keeps enter and exit events coming even when the app is not active.
            var options = NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited;
            var userInfo = new NSDictionary ();
            var trackingArea = new NSTrackingArea (this.Bounds, options, this, userInfo);
            AddTrackingArea (trackingArea);
        }

        public override void ResetCursorRects ()
        {
            // A null shared cursor falls back to the base cursor rects.
            if(Cursor!=null) {
                AddCursorRect (Bounds, Cursor);
            } else {
                base.ResetCursorRects ();
            }
        }

        /// <summary>
        /// Disposes each listed outlet and nulls it so later checks see no view.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (Icon != null) {
                Icon.Dispose ();
                Icon = null;
            }

            if (Title != null) {
                Title.Dispose ();
                Title = null;
            }
        }
    }
}
