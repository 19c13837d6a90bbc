/*
 * Table cell that adds a single borderless, image-only info button centered in itself at 17 by 17
 * points. All three constructors run the same setup, so the button exists however the cell is
 * created.
 */
using System;
using Foundation;
using AppKit;
using Extensions;

namespace View
{
    public class InfoButtonCell : ItemCell
    {
        public InfoButtonCell (IntPtr handle) : base (handle)
        {
            Initialize();
        }

        public InfoButtonCell () : base (false)
        {
            Initialize();
        }

        [Export ("initWithCoder:")]
        public InfoButtonCell (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        #region Private Methods

        void Initialize ()
        {
            Button = new NSButton () { WantsLayer = true, Bordered = false };
            Button.ImagePosition = NSCellImagePosition.ImageOnly;
            Button.Image = NSImage.ImageNamed("info-icon-mac");

            AddSubview (Button);
            // The button is centered on both axes and fixed at 17 by 17 rather than filling the
            // cell.
            Button.BuildConstraint().V().Center(null).Height(17).H().Width(17).Center(null).Build();
        }

        public override void Layout ()
        {
            // Adds nothing beyond the base layout.
            base.Layout ();
        }

        #endregion

        #region Public Properties
        [Outlet]
        public NSButton Button { get; set; }
        #endregion
    }
}
