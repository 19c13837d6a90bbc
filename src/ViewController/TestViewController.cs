/*
 * A test screen. TestViewController fills a three-column table through a styled list helper with
 * three sample rows, adds a button that opens a popup, and places a segmented progress bar built
 * in code. PrepareLayout fills two outlet progress bars with segments, and ReleaseDesignerOutlets
 * disposes them. TestView is a bare registered view that the controller's View property casts its
 * base view to.
 */
using AppKit;
using Extensions;
using Foundation;
using GetText;
using GUI.Mac;

namespace ViewController
{
    using System;

    [Register ("TestView")]
    public class TestView : NSView
    {
        public TestView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public TestView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {

        }
    }

    [Register ("TestViewController")]
    public class TestViewController : NSViewController, Util.IViewControllerDisplayer
    {
        public TestViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public TestViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Loads the nib named TestView from the main bundle.
        /// </summary>
        public TestViewController () : base ("TestView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        public NSTableView TableView{ get; set; }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // Initialize runs here rather than in the coder or handle constructor because the
            // TableView outlet is only connected once the nib has loaded.
            Initialize ();
        }

        Util.StyledListHelper<Model.TestListItem> ListHelper;
        void Initialize ()
        {
            // For each column id, the delegate reuses a view the table has under that identifier,
            // or creates one and sets the identifier so later MakeView calls can reuse it. It then
            // binds the item and fills the cell; an unknown column id returns null.
            ListHelper = new Util.StyledListHelper<Model.TestListItem> (
                delegate(string columnId, Model.TestListItem item, NSTableView tableView) {
                    if (columnId == "CheckCell") {
                        var cell = tableView.MakeView (columnId, this) as View.CheckCell;
                        if (cell == null) {
                            cell = new View.CheckCell ();
                            cell.Identifier = columnId;
                        }
                        cell.BindItem (item);

                        // The checkbox state is set from the item on every call, so a reused cell
                        // does not keep a previous row's state.
                        cell.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;
                        return cell;
                    } else if (columnId == "SimpleIconCell") {
                        var cell = tableView.MakeView (columnId, this) as View.SimpleIconCell;
                        if (cell == null) {
                            cell = new View.SimpleIconCell ();
                            cell.Identifier = columnId;
                        }
                        cell.BindItem (item);

                        cell.Title.StringValue = item.Title;
                        cell.Icon.Image = NSImage.ImageNamed (item.Icon);
                        return cell;
                    } else if (columnId == "SimpleCell") {
                        var cell = tableView.MakeView (columnId, this) as View.SimpleCell;
                        if (cell == null) {
                            cell = new View.SimpleCell (false);
                            cell.Identifier = columnId;
                        }
                        cell.BindItem (item);

                        cell.Title.StringValue = item.Detail;
                        return cell;
                    }
                    return null;
                }
            );

            // These column ids must match the strings the delegate compares, or those columns get
            // null cells.
            ListHelper.Bind (TableView, true, new[] {
                new Util.ColumnDef (string.Empty, "CheckCell", width: 40),
                new Util.ColumnDef (L._ ("Application"), "SimpleIconCell", width: 100,fill:true),
                new Util.ColumnDef (L._ ("Size"), "SimpleCell", width: 120),
            });
            // Three sample rows whose Icon names are looked up with NSImage.ImageNamed in the
            // SimpleIconCell branch.
            ListHelper.Data.Add (new Model.TestListItem {
                Title = "App 1",
                Checked = false,
                Detail = "250MB",
                Icon = "icon_settings_cog"
            });
            ListHelper.Data.Add (new Model.TestListItem {
                Title = "App 2",
                Checked = false,
                Detail = "230MB",
                Icon = "icon_settings_cog"
            });
            ListHelper.Data.Add (new Model.TestListItem {
                Title = "App 3",
                Checked = false,
                Detail = "210MB",
                Icon = "icon_settings_cog"
            });

            var btn = new UI.AppButton ("Pop");
            // The handler captures btn so the popup is shown from the button inside the main
            // window.
            btn.Activated += (sender, e) => {
                var popup = global::View.PopupView.Create ("Something", "Some message", NSImage.ImageNamed("laptop-mac"), "What");
                popup.ShowFromView (btn, MainWindowController.Instance.Window);
            };
            View.AddSubview (btn);
            btn.BuildConstraint ().V ().TopSpace (0).Height (30).H ().Center ().Width (120).Build ();


            var bar = new View.SegmentedProgressBar();
            View.AddSubview (bar);
            bar.BuildConstraint().V().TopSpace(0).Height(30).H().FillParent(40).Build();

            bar.SetComponents (new View.Segment[] {
                new View.Segment("tt",1),
                new View.Segment("aa",1),

            });
        }

        public void PrepareLayout ()
        {
            // Uses the ProgressBar and ProgressBar2 outlets, so it must run after the nib has
            // connected them; ProgressBar2's last segment gets 3 where the others get 1.
            ProgressBar.SetComponents (new View.Segment[] {
                new View.Segment("Test1",0.33f),
                new View.Segment("Test2",0.33f),
                new View.Segment("Test3",0.33f),
            });

            ProgressBar2.SetComponents (new View.Segment[] {
                new View.Segment("Test1",1),
                new View.Segment("Test2",1),
                new View.Segment("Test3",1),
                new View.Segment("Test3",3),
            });
        }

        public void PrepareToRemoveLayout ()
        {
        }

        /// <summary>
        /// Hides the base View with a typed one; the cast throws if the loaded view is not a
        /// TestView.
        /// </summary>
        public new TestView View
        {
            get {
                return (TestView)base.View;
            }
        }

        /// <summary>
        /// Each outlet bar that is set is disposed and the property cleared, so a second call does
        /// nothing further.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ProgressBar != null) {
                ProgressBar.Dispose ();
                ProgressBar = null;
            }

            if (ProgressBar2 != null) {
                ProgressBar2.Dispose ();
                ProgressBar2 = null;
            }
        }
        [Outlet]
		private View.SegmentedProgressBar ProgressBar { get; set; }

		[Outlet]
		private View.SegmentedProgressBar ProgressBar2 { get; set; }
    }
}
