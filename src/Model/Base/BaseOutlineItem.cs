/*
 * Keeps a group's tri-state check in sync with its child items in both directions. Checking or
 * unchecking the group pushes that value onto every child, while any child property change
 * recomputes the group as true (all checked), false (none checked) or null (mixed). Two flags
 * break the loop that would otherwise form, since each direction's write raises the event that
 * drives the other direction.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Model.Base
{
	public class BaseOutlineItem<T> : BaseGroupItem where T: Engine.Mac.BaseListItem
	{
		bool SuppressPropChangePropagation;
		bool SuppressSubItemPropChangePropagation;

		public ObservableCollection<T> SubItems {
			get;
		}


		public BaseOutlineItem ()
		{
			SubItems = new ObservableCollection<T>();
			// Added children are subscribed and removed ones unsubscribed, so only current members
			// feed the group state.
			SubItems.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => {
				if (e.NewItems != null) {
					foreach (Engine.Mac.BaseListItem item in e.NewItems) {
						item.PropertyChanged += SubItem_PropertyChanged;
					}
				}
				if (e.OldItems != null) {
					foreach (Engine.Mac.BaseListItem item in e.OldItems) {
						item.PropertyChanged -= SubItem_PropertyChanged;
					}
				}
				OnPropertyChanged ("SubItems");
			};
			PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) {
				if (e.PropertyName == "GroupChecked") {
					// A null (mixed) group value is never pushed down, and the flag stops the
					// children's own change events from recomputing the group halfway through the
					// loop.
					if (GroupChecked != null && !SuppressPropChangePropagation) {
						SuppressSubItemPropChangePropagation = true;
						foreach (T item in SubItems) {
							item.Checked = GroupChecked.Value;
						}
						SuppressSubItemPropChangePropagation = false;
					}
				}
			};
		}

		void SubItem_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (SuppressSubItemPropChangePropagation) {
				return;
			}
			// Any child property change triggers this recompute, not only Checked; for example,
			// children checked, checked and unchecked satisfy neither All call, so the group
			// becomes null.
			if (SubItems.All (a => a.Checked)) {
				SuppressPropChangePropagation = true;
				GroupChecked = true;
				SuppressPropChangePropagation = false;
			} else if (SubItems.All (a => !a.Checked)) {
				SuppressPropChangePropagation = true;
				GroupChecked = false;
				SuppressPropChangePropagation = false;
			} else {
				SuppressPropChangePropagation = true;
				GroupChecked = null;
				SuppressPropChangePropagation = false;
			}
		}
	}
}
