/*
 * Drives a cleaner result page made of an outline list of groups and their child items, a preview
 * of the highlighted row and one action button. The constructor builds the list helper, columns
 * and button from the derived class's abstract members, then matches the button state to the
 * current selection. Highlighting a row loads a preview, and clicking the button runs a
 * licence-gated action that calls FixItems, which hands the selected items to ActionItems and
 * shows the processed count when it finishes.
 */
using System;
using Foundation;
using Util;
using Engine.Mac;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using AppKit;

namespace Model.Boost
{
	public abstract class CleanerResultViewModel<G, T> : BaseListResultViewModel, IPreviewResultListProvider where G: Model.Base.BaseOutlineItem<T> where T: Engine.Mac.BaseListItem
	{
		ContentButtonViewModel button;
		PreviewInfo preview;
		protected StyledOutlineListHelper<G, T> StyledHelper;

		public ContentButtonViewModel Button {
			get { 
				return button;
			}
			set { 
				if (button == value) {
					return;
				}
				button = value;
				OnPropertyChanged ("Button");
			}
		}

		public PreviewInfo Preview {
			get {
				return preview;
			}
			set { 
				if (preview == value) {
					return;
				}
				preview = value;
				OnPropertyChanged ("Preview");
			}
		}
		/// <summary>
		/// Initialize calls abstract members from the base constructor, so derived overrides run
		/// before the derived constructor body and must not rely on state it sets.
		/// </summary>
		public CleanerResultViewModel ()
		{
            
			Initialize ();
		}

		void Initialize ()
		{

			StyledHelper = new StyledOutlineListHelper<G, T> (HandleGetView, HandleGetChildView);
			StyledHelper.HighlightChanged += delegate(object sender, BaseListItem e) {
				Preview = LoadPreview(e);
			};
			ListHelper = StyledHelper;
			Columns = LoadColumns ();
			Button = new ContentButtonViewModel () {
				Title = ButtonTitleDefault, 
                BackgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR),
				Clicked = delegate {
					PerformLicenceRestrictedAction (delegate {
						// A derived class returns true from CheckBeforeFixItems to stop FixItems
						// here; the default false lets it run.
						if (!CheckBeforeFixItems())
						{
							FixItems();
						}
					}, null, true);
				}
			};
			Buttons.Add (Button);
			OnSelectionChange ();
		}

		public override void OnHidePaywall ()
		{
			base.OnHidePaywall ();
			// Clearing before re-adding leaves Button as the only entry in Buttons.
			Buttons.Clear ();
			Buttons.Add (Button);
		}

		public abstract IEnumerable<T> SelectedItems {
			get;
		}

		public abstract NSView HandleGetView(string columnId, G item, NSOutlineView tableView);
       
		public abstract NSView HandleGetChildView(string columnId, T item, NSOutlineView tableView);

		protected void OnSelectionChange ()
		{
			var items = SelectedItems;
			// ActionProgress is reset to zero on every selection change, before the button is
			// updated to reflect whether anything is selected.
			var count = items.Count ();
			ActionProgress = 0;
			UpdateCheckedInfo (count);
		}

		public void UpdateCheckedInfo (int checkedCount)
		{
			if (checkedCount > 0) {
				ProgressTitle = ProgressTitleIdle;
				Button.Title = ButtonTitleDefault;
				Button.Disabled = false;
				Button.BackgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR);
			} else {
				Button.Title = ButtonTitleEmpty;
				Button.Disabled = true;
				ProgressTitle = ProgressTitleEmpty;
			}
		}

		protected virtual bool CheckBeforeFixItems()
		{
			return false;
		}

		protected async void FixItems ()
		{
			var selected = SelectedItems;
			// With nothing selected, or with a run already in progress, the click does nothing;
			// IsBusy is set before the await, so a second click during ActionItems returns early.
			if (selected.Count () == 0) {
				return;
			}
			if (IsBusy) {
				return;
			}
			IsBusy = true;
			ProgressTitle = ProgressTitleRunning;
			Button.Title = ButtonTitleRunning;
			Button.BackgroundColor = Style.Color.FromNSColor(ColorHelper.DISABLED_CONTROL_COLOR);
			var processed = await ActionItems (selected);
			IsBusy = false;
			ProgressTitle = ProgressTitleComplete (processed);
			Button.Title = ButtonTitleEmpty;
			Preview = null;
		}

		public abstract Task<long> ActionItems (IEnumerable<T> items);

		public abstract PreviewInfo LoadPreview (BaseListItem item);
	}
}
