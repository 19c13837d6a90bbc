/*
 * Table cell view for a top-level menu row that mirrors a MenuItem. Assigning Item subscribes to
 * the item's PropertyChanged, and every change reruns UpdateState, which recolors the row, flips
 * the expand arrow and toggles the spinner and badge. Mouse-up events become CellClicked or
 * CellDoubleClicked carrying the current item, and hovering bolds the title and dims the cell. The
 * static DisableMouseOver and Cursor are shared by every MenuCell, so changing them affects all
 * rows. Cells already on screen pick up a new cursor only after their cursor rects are
 * invalidated.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Model;
using Util;
using Extensions;
using Utilizr;
using CoreImage;
using CoreFoundation;
using CoreGraphics;

namespace GUI.Mac {
	[Register ("MenuCell")]
	public class MenuCell : NSTableCellView {

	    private MenuItem _Item;

		/// <summary>
		/// Shared by all MenuCell instances. When true, MouseEntered skips the hover styling, while
		/// MouseExited still restores the normal look.
		/// </summary>
		public static bool DisableMouseOver{ get; set; }

	
	    #region Constructors

        // Called when created from unmanaged code
        public MenuCell (IntPtr handle) : base (handle)
		{
		    Initialize ();
		}

	    // Called when created directly from a XIB file
	    [Export ("initWithCoder:")]
		public MenuCell (NSCoder coder) : base (coder)
		{
	    	Initialize ();
		}

	    public event EventHandler<Model.MenuItem> CellClicked;
		public event EventHandler<Model.MenuItem> CellDoubleClicked;

	    [Outlet]
	    private AppKit.NSProgressIndicator Progress { get; set; }

	    /// <summary>
	    /// Lets code that reuses a cell check whether a click handler is already attached, so the
	    /// handler is not added a second time.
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

	    public NSTextField TitleView {
	        get {
	            return Title;
	        }
	    }

	    /// <summary>
	    /// Setting the item moves the PropertyChanged subscription from the old item to the new
	    /// one, so a reused cell stops reacting to its previous item. Setting null only
	    /// unsubscribes and leaves the title and colors as they were.
	    /// </summary>
	    public virtual MenuItem Item {
	        get 
	        {
	            return _Item;
	        }
	        set 
	        {
	            if (_Item != null) {
	                _Item.PropertyChanged -= HandlePropertyChangedEventHandler;
	            }

	            _Item = value;

	            if(_Item != null){
	                _Item.PropertyChanged += HandlePropertyChangedEventHandler;
	                // The title is shown upper-cased, and the hover restyling later rebuilds it
	                // from this upper-cased Title.StringValue.
	                Title.StringValue = Item.Title.ToUpper ();
	                UpdateState ();
	            }
	        }
	    }

	    #endregion

	    #region Private Methods

	    void Initialize () {
	    }

	    public override void AwakeFromNib () 
	    {
	        base.AwakeFromNib ();

	        // The cell must be layer-backed from the nib, since Layer is used directly here and in
	        // UpdateState.
	        this.Layer.BackgroundColor = NSColor.Clear.CGColor;

	        this.Badge.TextColor = Style.Color.ParseHex ("#ffffff").ToNSColor ();
	        // Half the frame height turns the border into a pill or circle; for example, a
	        // 20-point-high border gets a 10-point radius.
	        this.BadgeBorder.Layer.CornerRadius = BadgeBorder.Frame.Height / 2;
	        this.BadgeBorder.Layer.BackgroundColor = NSColor.Clear.CGColor;
	        this.BadgeBorder.Layer.BorderColor = ColorHelper.BLUE_COLOR.CGColor;
	        this.BadgeBorder.Layer.BorderWidth = 2;

	        // fix the constrast issue with El Cap
	        if(VersionHelper.IsElCapitanOrHigher()) {
	            // A CIColorControls filter with inputBrightness set to 1.0 and all other inputs at
	            // their defaults is applied to the progress indicator as a content filter,
	            // brightening it as drawn.
	            CIFilter brightnessFilter = CIFilter.FromName ("CIColorControls");
	            brightnessFilter.SetDefaults ();
	            brightnessFilter.SetValueForKey (NSNumber.FromFloat (1.0f), new NSString ("inputBrightness"));
	            this.Progress.ContentFilters = new CIFilter[] { brightnessFilter };
	        }
	    }

	    /// <summary>
	    /// Recomputes every visual from the item each time, whatever property changed, so calling
	    /// it repeatedly is harmless.
	    /// </summary>
	    void UpdateState(){
	        this.Layer.BackgroundColor = Item.Active ? ColorHelper.BLUE_COLOR.CGColor : NSColor.Clear.CGColor;
	        // On the blue active background the badge border turns white so it stays distinct from
	        // the fill.
	        this.BadgeBorder.Layer.BorderColor = Item.Active ? Style.Color.White.ToCGColor () : ColorHelper.BLUE_COLOR.CGColor;

	        this.Title.TextColor = Item.Selected ? Style.Color.ParseHex ("#ffffff").ToNSColor () : Style.Color.ParseHex ("#9d9d9d").ToNSColor ();

	        // The arrow is tinted with the title color set just above, so these two statements
	        // must stay in this order: a selected row gets a white arrow and other rows a grey
	        // one.
	        var expandArrow = ImageHelper.TintImage (NSImage.ImageNamed ("expand_arrow"),this.Title.TextColor);
	        // Selected rows show the arrow as drawn, and other rows show it flipped vertically.
	        this.Icon.Image = Item.Selected ? expandArrow : ImageHelper.FlipVertical(expandArrow);

	        if (Item.IsLoading) {
	            this.Progress.Hidden = false;
	            this.Progress.StartAnimation (this);
	            // The title moves to 35 points from the leading edge to make room for the spinner,
	            // and back to 12 when the item is not loading.
	            this.Title.GetLeadingConstraint ().Constant = 35;
	        } else {
	            this.Progress.StopAnimation (this);
	            this.Progress.Hidden = true;
	            this.Title.GetLeadingConstraint ().Constant = 12;
	        }

	        // The arrow appears only for items with at least one sub-item, and a null list counts
	        // as empty.
	        this.Icon.Hidden = !(Item.SubItems != null && Item.SubItems.Count > 0);

	        // The badge text and its circular border are shown or hidden together; a null or empty
	        // Badge hides both.
	        if (!Item.Badge.IsNullOrEmpty ()) {
	            this.Badge.StringValue = String.Format ("{0}", Item.Badge);
	            this.Badge.Hidden = false;
	            this.BadgeBorder.Hidden = false;
	        } else {
	            this.Badge.Hidden = true;
	            this.BadgeBorder.Hidden = true;
	        }
	    }

	    void HandlePropertyChangedEventHandler (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	    {
	        UpdateState();
	    }

		/// <summary>
		/// This override is left empty, so the base mouse-down handling is not run and clicks are
		/// acted on only in MouseUp.
		/// </summary>
		public override void MouseDown (NSEvent theEvent)
		{
		}

	    public override void MouseUp(NSEvent theEvent)
	    {	
	        base.MouseUp(theEvent);
	        // AppKit numbers successive clicks, so a double click delivers one mouse-up with count
	        // 1 and then one with count 2. CellClicked therefore fires first, then
	        // CellDoubleClicked, and counts of 3 or more raise nothing.
	        if(theEvent.ClickCount == 1){
	            if (CellClicked != null) {
	                CellClicked (this, Item);
				}
	        } else if (theEvent.ClickCount == 2){
				if (CellDoubleClicked != null) {
					CellDoubleClicked (this, Item);
				}
	        }
	    }

	    [Outlet]
	    AppKit.NSTextField Badge { get; set; }

	    [Outlet]
	    AppKit.NSView BadgeBorder { get; set; }

	    [Outlet]
	    AppKit.NSImageView Icon { get; set; }

	    [Outlet]
	    AppKit.NSTextField Title { get; set; }

	    /// <summary>
	    /// The cursor shared by all MenuCells and used in ResetCursorRects. Null falls back to the
	    /// base cursor handling.
	    /// </summary>
	    public static AppKit.NSCursor Cursor{ get; set; } = NSCursor.PointingHandCursor;
	    public override void MouseEntered(NSEvent theEvent)
	    {
	        if (!DisableMouseOver) {
	            // Rebuilds the title as a bold attributed string with the same text, font and
	            // alignment, and lowers the cell's opacity slightly as hover feedback.
	            this.Title.AttributedStringValue = StringExtensions.ToAttributedString (new AttributedString (new AttributedSpan (Title.StringValue, AttributedSpan.SpanStyle.Bold, null)), Title.Font, Title.Alignment);
	            this.AlphaValue = .9f;
	        }

	        base.MouseEntered (theEvent);
	    }

	    public override void MouseExited(NSEvent theEvent)
	    {
	        this.AlphaValue = 1;

	        // Always restores normal weight and full opacity, even when the hover styling was
	        // skipped, so rows never stay bold.
	        this.Title.AttributedStringValue = StringExtensions.ToAttributedString (new AttributedString (new AttributedSpan (Title.StringValue, AttributedSpan.SpanStyle.Normal, null)), Title.Font, Title.Alignment);
	        base.MouseExited (theEvent);
	    }

	    public override void UpdateTrackingAreas()
	    {
	        //Remove all tracking areas, there should only be one, as we are setting it on view load.
	        foreach (NSTrackingArea trackingArea in this.TrackingAreas())
	            this.RemoveTrackingArea (trackingArea);

	        //Create new tracking area that is sized to the view and is tracking the mouse enter/exit events 
	        var newArea = new NSTrackingArea (this.Bounds, NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited, this, new NSDictionary ());
	            // ActiveAlways delivers enter and exit events even when the app is inactive. The
	            // area is rebuilt each time AppKit calls this method, so it keeps matching the
	            // current Bounds.
	            this.AddTrackingArea (newArea);
	    }

	    /// <summary>
	    /// AppKit calls this when cursor rects are invalidated, which is how a changed static
	    /// Cursor reaches cells already on screen.
	    /// </summary>
	    public override void ResetCursorRects(){
	        if (Cursor != null) {
	            this.AddCursorRect (this.Bounds, Cursor);
	        } else {
	            base.ResetCursorRects ();
	        }
	    }

	    /// <summary>
	    /// Disposes each listed outlet and clears the reference so later checks see null.
	    /// </summary>
	    private void ReleaseDesignerOutlets ()
	    {
	        if (Badge != null) {
	            Badge.Dispose ();
	            Badge = null;
	        }

	        if (BadgeBorder != null) {
	            BadgeBorder.Dispose ();
	            BadgeBorder = null;
	        }

	        if (Icon != null) {
	            Icon.Dispose ();
	            Icon = null;
	        }

	        if (Title != null) {
	            Title.Dispose ();
	            Title = null;
	        }
	    }
	    #endregion

	}
}
