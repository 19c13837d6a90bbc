/*
 * Defines the second-level menu entries and the data passed when a menu selection is reported.
 * MenuSubType gives each entry a bit, and SubMenuItem is the observable view model for one entry,
 * tied back to its section through ParentType. MenuSelectedEventArgs carries a section and an
 * optional entry. SubMenuItem setters raise a notification only when the value changes.
 */
using System;

using Utilizr;
using Utilizr.Extensions;

namespace Model
{
	/// <summary>
	/// Values start at 0x0100, above every MenuType bit (0x0001 to 0x0010), so a section and an
	/// entry never share a bit.
	/// </summary>
	[Flags]
	public enum MenuSubType
	{
		QuickScan = 0x0100,
		SystemScan = 0x0200,
		Quarantine = 0x0400,

		StartupPrograms = 0x0800,
		EditCron = 0x1000,
		UninstallApplications = 0x2000,

		AdBlocker = 0x4000,
		SafeBrowsing = 0x8000,
		Firewall = 0x010000,

		ChangeResolution = 0x020000,
		RegistryCleaner = 0x040000,
		JunkShredder = 0x080000,
		Duplicates = 0x100000,

		Whitelist = 0x200000,
		Exclusions = 0x400000
	}

	public class SubMenuItem : ViewModel
	{
		MenuSubType menuType;
		MenuType parentType;
		string icon, title;
		bool active;
		bool selected;
		bool isLoading;

		#region Construction

		/// <summary>
		/// Both values go through the public setters, so each raises its change notification unless
		/// it equals the zero default.
		/// </summary>
		public SubMenuItem(MenuSubType menuType, MenuType parentType)
		{
			MenuType = menuType;
			ParentType = parentType;
		}

		#endregion

		#region Properties

		public MenuSubType MenuType
		{
			get { return menuType; }
			set
			{
				if (Equals(menuType, value))
					return;
				menuType = value;
				OnPropertyChanged("MenuType");
			}
		}

		public MenuType ParentType
		{
			get { return parentType; }
			set
			{
				if (Equals(parentType, value))
					return;
				parentType = value;
				OnPropertyChanged("ParentType");
			}
		}

		/// <summary>
		/// Holds the icon name assigned in MenuExtensions.SubMenu, for example menu_quick_scan.
		/// </summary>
		public string Icon
		{
			get { return icon; }
			set
			{
				if (String.Equals(icon, value))
					return;
				icon = value;
				OnPropertyChanged("Icon");
			}
		}


		public string Title
		{
			get { return title; }
			set
			{
				if (String.Equals(title, value))
					return;
				title = value;
				OnPropertyChanged("Title");
			}
		}

		public bool Active
		{
			get { return active; }
			set
			{
				if (Equals(active, value))
					return;
				active = value;
				OnPropertyChanged("Active");
			}
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				if (Equals(selected, value))
					return;
				selected = value;
				OnPropertyChanged("Selected");
			}
		}

		public bool IsLoading
		{
			get { return isLoading; }
			set
			{
				if (Equals(isLoading, value))
					return;
				isLoading = value;
				OnPropertyChanged("IsLoading");
			}
		}

		#endregion
	}

	public class MenuSelectedEventArgs : EventArgs
	{
		public MenuType TopLevelType { get; private set; }
		public MenuSubType? SubType { get; private set; }
		public bool ManuallyAddRemoveSubitems { get; private set; }
		public MenuType? RemoveFrom { get; private set; }

		/// <summary>
		/// Only the section is required. The entry and RemoveFrom default to null, and
		/// ManuallyAddRemoveSubitems defaults to true. All four are fixed here because their
		/// setters are private.
		/// </summary>
		public MenuSelectedEventArgs(MenuType topLevelType, MenuSubType? subType = null, bool manuallyAddRemoveSubitems = true, MenuType? removeFrom = null)
		{
			TopLevelType = topLevelType;
			SubType = subType;
			ManuallyAddRemoveSubitems = manuallyAddRemoveSubitems;
			RemoveFrom = removeFrom;
		}
	}
}
