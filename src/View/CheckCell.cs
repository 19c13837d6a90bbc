/*
 * A table cell that centres a checkbox and keeps it in step with its bound item in both
 * directions. A click does two things: a lambda toggles the model, and the handler attached in the
 * CheckBox setter raises CheckBoxActivated with the button's state. Model changes come back
 * through Item_PropertyChanged, which sets the button from Checked or from the tri-state
 * GroupChecked.
 */
using System;
using AppKit;
using Engine.Mac;
using Extensions;
using Foundation;
using Model.Base;

namespace View
{
	[Register("CheckCell")]
	public class CheckCell : ItemCell
	{
		public CheckCell (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		public CheckCell() : base()
		{
			Initialize ();
		}

		[Export("initWithCoder:")]
		public CheckCell(NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		public event EventHandler<CheckCellEventArgs> CheckBoxActivated;

		NSButton _checkBox;

		/// <summary>
		/// The setter moves the Activated handler from the old button to the new one, so a replaced
		/// outlet no longer raises CheckBoxActivated.
		/// </summary>
		[Outlet]
		public NSButton CheckBox
		{
			get { return _checkBox; }
			set
			{
				if (_checkBox != null)
				{
					_checkBox.Activated -= Activated;
				}

				_checkBox = value;

				if (_checkBox != null)
				{
					_checkBox.Activated += Activated;
				}
			}
		}

		void Initialize()
		{
			CheckBox = new NSButton ();
			CheckBox.SetButtonType (NSButtonType.Switch);
			CheckBox.Title = string.Empty;
			CheckBox.ImagePosition = NSCellImagePosition.ImageOnly;
			CheckBox.AllowsMixedState = false;
			// The lambda is attached once, directly to the button created here. The setter does
			// not detach it, so a later outlet assignment leaves it on this first button.
			CheckBox.Activated += (sender, e) => {
				if (Item is BaseGroupItem)
				{
					Utilizr.Logging.Log.Info("check cell: outline activated");
					var baseGroup = Item as BaseGroupItem;
					// A group cycles as follows: null (mixed) becomes false, true becomes false,
					// and false becomes true, so a click never leaves it mixed.
					if (baseGroup.GroupChecked == null)
						baseGroup.GroupChecked = false;
					else
						baseGroup.GroupChecked = !baseGroup.GroupChecked;
				}
				else if (Item != null)
				{
					Item.Checked = !Item.Checked;
				}
			};

			this.AddSubview (CheckBox);

			CheckBox.BuildConstraint ().V ().Center ().H ().Center ().Build ();
		}

		void Activated (object sender, EventArgs e)
		{
			OnCheckBoxActivated ();
		}

		protected virtual void OnCheckBoxActivated()
		{
			if (CheckBoxActivated == null)
				return;

			// On maps to true and Off to false; any other state, such as Mixed, maps to null.
			var state = CheckBox.State == NSCellStateValue.On ? true 
				: CheckBox.State == NSCellStateValue.Off ? false : (bool?)null;
			CheckBoxActivated (this, new CheckCellEventArgs (Item, state));
		}

		public override void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.Item_PropertyChanged(sender, e);
			if (e.PropertyName == "Checked")
			{
				CheckBox.State = Item.Checked  ? NSCellStateValue.On : NSCellStateValue.Off;
			}
			else if (e.PropertyName == "GroupChecked")
			{
				var group = Item as BaseGroupItem;
				// Null GroupChecked shows as mixed. The button allows mixed only while it shows it,
				// or the mixed state would be set as on; a click still never leaves it mixed.
				CheckBox.AllowsMixedState = !group.GroupChecked.HasValue;
				CheckBox.State = !group.GroupChecked.HasValue
					? NSCellStateValue.Mixed
					: group.GroupChecked.Value
					? NSCellStateValue.On
					: NSCellStateValue.Off;
			}
		}
	}

	/// <summary>
	/// Carries the cell's item and the button state read at click time, which is null when the
	/// state was neither On nor Off.
	/// </summary>
	public class CheckCellEventArgs : EventArgs
	{
		public CheckCellEventArgs(BaseListItem item, bool? isChecked)
		{
			Item = item;
			IsChecked = isChecked;
		}

		public BaseListItem Item { get; private set; }

		public bool? IsChecked { get; private set; }
	}
}
