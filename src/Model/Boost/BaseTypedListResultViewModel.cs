/*
 * Base view model for a list of checkable results of type T that are acted on in one batch. The
 * constructor stores the parent and sets up the styled list helper, the columns and a single
 * action button. The count of checked items sets the button's title and enabled state and the
 * progress title. A click runs FixItems, which goes through the licence-restricted path when
 * PaywallVM is set. FixItems hands the checked items to the subclass's ActionItems on a background
 * task, then restores the button, may switch the parent to its complete state, and shows the freed
 * size.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Engine.Mac;
using Style;
using Util;
using Utilizr;
using Utilizr.Logging;
using Utilizr.Util;

namespace Model.Boost
{
    public abstract class BaseTypedListResultViewModel <T> : BaseListResultViewModel where T : BaseListItem
    {
        /// <summary>
        /// The same helper is also stored in ListHelper, so the base class and the typed code work
        /// on one data set.
        /// </summary>
        protected StyledListHelper<T> StyledHelper;
        ContentButtonViewModel button;
        ScanItemViewModel parentViewModel;

        public abstract NSView HandleGetView (string columnId, T item, NSTableView tableView);

        public abstract Task<long> ActionItems(System.Collections.Generic.IEnumerable<T> items);

        public BaseTypedListResultViewModel(ScanItemViewModel parentViewModel) 
        {
            ParentViewModel = parentViewModel;
            // Initialize runs before any derived constructor body, so the LoadColumns override and
            // the title properties it reads must not rely on fields that the subclass constructor
            // sets.
            Initialize();
        }

        public ContentButtonViewModel Button 
        {
            get { return button; }
            set
            { 
                // Assigning the same reference again raises no change notification.
                if (button == value)
                    return;
                button = value;
                OnPropertyChanged("Button");
            }
        }

        public ScanItemViewModel ParentViewModel
        {
            get { return parentViewModel; }
            set
            { 
                if (parentViewModel == value)
                    return;
                parentViewModel = value;
                OnPropertyChanged("ParentViewModel");
            }
        }

        void Initialize() 
        {
            StyledHelper = new StyledListHelper<T> (this.HandleGetView);
            ListHelper = StyledHelper;

            // init ui
            Columns = LoadColumns ();
            Button = new ContentButtonViewModel() {
                Title = ButtonTitleDefault,
                BackgroundColor = Color.FromNSColor (ColorHelper.GREEN_COLOR),
                Clicked = () => {
                    if (PaywallVM != null)
                        PerformLicenceRestrictedAction (() => FixItems(), null, true);
                    else
                        FixItems();
                },
            };
            Buttons.Add (Button);
            // Sets the starting button state from items that are already checked; with none
            // checked, the button starts disabled and shows the empty title.
            OnSelectionChange ();
        }

        public override void OnHidePaywall()
        {
            base.OnHidePaywall();
            // Clearing and then re-adding leaves the action button as the only entry in Buttons.
            Buttons.Clear();
            Buttons.Add (Button);
        }

        protected void OnSelectionChange ()
        {
            // Every selection change also resets ActionProgress to 0.
            var checkedItems = StyledHelper.Data.Count (a => a.Checked);
            ActionProgress = 0;
            UpdateCheckedInfo(checkedItems);
        }

        public virtual void UpdateCheckedInfo(int checkedCount)
        {
            // For example, 3 checked items give the idle titles and an enabled button, while 0
            // gives the empty titles and a disabled button.
            if (checkedCount > 0) {
                ProgressTitle = ProgressTitleIdle;
                Button.Title = ButtonTitleDefault;
                Button.Disabled = false;
            } else {
                Button.Title = ButtonTitleEmpty;
                Button.Disabled = true;
                ProgressTitle = ProgressTitleEmpty;
            }
        }

        protected virtual System.Collections.Generic.IEnumerable<T> ItemsToFix ()
        {
            // ToList snapshots the data, but Where is deferred, so Checked is tested again each
            // time the result is enumerated: once by Count() in FixItems and again inside
            // ActionItems.
            return StyledHelper.Data.ToList().Where (a => a.Checked);
        }

        protected virtual async void FixItems ()
        {
            // While a run is in progress, further clicks are ignored.
            if (IsBusy)
                return;
            
            // register
            var itemsToFix = ItemsToFix();
            // With nothing checked, it returns before any state changes.
            if (itemsToFix.Count() == 0)
                return ;
            
            IsBusy = true;
            ProgressTitle = ProgressTitleRunning;
            Button.Title = ButtonTitleRunning;
            Button.Disabled = true;
            OnWillFixItems ();

            // action
            long freedSize = 0;
            try {
                // ActionItems runs on the thread pool. The await resumes on the captured context
                // for the updates that follow. If it throws, the exception is logged and freedSize
                // stays 0.
                freedSize = await Task.Run(async delegate {
                    return await ActionItems(itemsToFix);
                });
            } catch(Exception e) {
                Log.Exception ("FIX_ITEMS", e);
            }

            // end
            IsBusy = false;
            // The button is re-enabled here, and OnFixedItems later recomputes its title from
            // whatever is still checked.
            Button.Disabled = false;
            Button.Title = ButtonTitleEmpty;

            // go completed screen
            if (ParentViewModel?.ResultsCount == 0)
                ParentViewModel.ActivateCompleteState();

            // The base OnSelectionChange recomputes the button from what is still checked; the
            // complete text is set after it, so that it stands.
            OnFixedItems ();
            // If the action failed, the completion title reports a size of 0.
            ProgressTitle = ProgressTitleComplete (freedSize);
        }

        protected virtual void OnWillFixItems () {}

        /// <summary>
        /// The default hook recomputes the button and progress title from the items that remain
        /// checked.
        /// </summary>
        protected virtual void OnFixedItems ()
        {
            OnSelectionChange ();
        }
    }
}
