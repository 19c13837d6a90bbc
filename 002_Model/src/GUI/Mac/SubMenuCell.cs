using System;
using System.Linq;
using Foundation;
using AppKit;
using Model;

namespace GUI.Mac
{
	[Register ("SubMenuCell")]
	public class SubMenuCell : MenuCell
	{
	    #region Constructors

        // Called when created from unmanaged code
        public SubMenuCell (IntPtr handle) : base (handle)
	    {
	    }
	    // Called when created directly from a XIB file
	    [Export ("initWithCoder:")]
	    public SubMenuCell (NSCoder coder) : base (coder)
	    {
	    }

	    public event EventHandler<Model.SubMenuItem> CellClicked;
	    public event EventHandler<Model.SubMenuItem> CellDoubleClicked;

	    #endregion

	    #region Public Methods

	    public override void MouseUp(NSEvent theEvent)
	    {
	        // Does not call the base, so MenuCell's own MenuItem-typed events never fire for
	        // sub-menu cells.
	        if(theEvent.ClickCount == 1){
	            if (CellClicked != null) {
	                // An item that is not a SubMenuItem is passed on as null.
	                CellClicked (this, Item as SubMenuItem);
	            }
	        } else if (theEvent.ClickCount == 2){
	            if (CellDoubleClicked != null) {
	                CellDoubleClicked (this, Item as SubMenuItem);
	            }
	        }
	    }
	    #endregion
    }
}
