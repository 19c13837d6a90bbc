/*
 * Describes the top-level sections of the app menu and the observable view models the menu binds
 * to. MenuType gives each section a bit of its own. MenuExtensions maps a section to its localized
 * title and to a freshly built list of SubMenuItem children. MenuItem wraps one section with those
 * children and its display state: badge, expansion, selection, activity and loading. Each MenuItem
 * setter raises a change notification only when the new value differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Utilizr;

namespace Model
{
	/// <summary>
	/// Each section has one distinct bit, so values can be combined as flags.
	/// </summary>
	[Flags]
	public enum MenuType
	{
		Dashboard = 0x0001,
		Antivirus = 0x0002,
		SystemBoost = 0x0004,
		DiskCleaner = 0x0008,
		WebSecurity = 0x0010,
	}

	public static class MenuExtensions
	{
		public static string Title(this MenuType item)
		{
			// The switch matches exact values only, so a combined value such as Antivirus |
			// SystemBoost falls to default and yields null.
			switch (item)
			{
				case MenuType.Dashboard:
					return GetText.L._("Dashboard");
				case MenuType.Antivirus:
					return GetText.L._("Antivirus");
				case MenuType.SystemBoost:
					return GetText.L._("System Boost");
				case MenuType.DiskCleaner:
					return GetText.L._("Disk Cleaner");
				case MenuType.WebSecurity:
					return GetText.L._("Web Security");
				default:
					return null;
			}
		}

		public static List<SubMenuItem> SubMenu(this MenuType item)
		{
			// A new list and new SubMenuItem objects are built on every call, so state set on one
			// call's children is not shared with another's. Each child records the section it
			// belongs to as its parent type. Dashboard returns an empty list, while an unknown or
			// combined value returns null.
			switch (item)
			{
				case MenuType.Dashboard:
					return new List<SubMenuItem>();
				case MenuType.Antivirus:
					var av = MenuType.Antivirus;
					return new List<SubMenuItem> {
						new SubMenuItem(MenuSubType.QuickScan, av) { Title = GetText.L._("Quick Scan"), Icon = "menu_quick_scan"},
						new SubMenuItem(MenuSubType.SystemScan, av) { Title = GetText.L._("System Scan"), Icon = "menu_system_scan"},
						new SubMenuItem(MenuSubType.Quarantine, av) { Title = GetText.L._("Quarantine"), Icon = "menu_quarantine"},
						new SubMenuItem(MenuSubType.Whitelist, av) { Title = GetText.L._("Whitelist"), Icon = "menu_av_whitelist"}
					};
				case MenuType.SystemBoost:
					var sb = MenuType.SystemBoost;
					return new List<SubMenuItem> {
						new SubMenuItem(MenuSubType.StartupPrograms, sb) { Title = GetText.L._("Startup Programs"), Icon = "menu_startup" },
						new SubMenuItem(MenuSubType.UninstallApplications, sb) { Title = GetText.L._("Uninstall Applications"), Icon = "menu_uninstall" }
					};
				case MenuType.DiskCleaner:
					var dc = MenuType.DiskCleaner;
					return new List<SubMenuItem> {
						new SubMenuItem(MenuSubType.Duplicates, dc) { Title = GetText.L._("Duplicates"), Icon = "menu_duplicates" },
						new SubMenuItem(MenuSubType.JunkShredder, dc) { Title = GetText.L._("Junk"), Icon = "menu_shredder" }
					};
				case MenuType.WebSecurity:
					var ws = MenuType.WebSecurity;
					return new List<SubMenuItem> {
						new SubMenuItem(MenuSubType.Firewall, ws) { Title = GetText.L._("Firewall"), Icon = "menu_firewall" },
					};
				default:
					return null;
			}
		}
	}

	public class MenuItem : ViewModel
	{
		MenuType menuType;
		string title, badge;
		bool expanded, selected;
		bool active;
		bool isLoading;

		#region Construction

		/// <summary>
		/// SubItems is created only when subItems is non-null and otherwise stays null, so callers
		/// must check it. The given list is copied into the ObservableCollection, so later changes
		/// to that list are not seen. Any add or remove on SubItems is reported as a change of the
		/// SubItems property itself.
		/// </summary>
		public MenuItem(MenuType type, List<SubMenuItem> subItems = null)
		{
			Type = type;
			if (subItems != null)
			{
				SubItems = new ObservableCollection<SubMenuItem>(subItems);
				SubItems.CollectionChanged += (sender, e) => OnPropertyChanged("SubItems");
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set only by the constructor, where it raises a notification unless the type passed is
		/// zero, the field's starting value.
		/// </summary>
		public MenuType Type
		{
			get { return menuType; }
			private set
			{
				if (Equals(menuType, value))
					return;
				menuType = value;
				OnPropertyChanged("Type");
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

		public string Badge
		{
			get { return badge; }
			set
			{
				if (String.Equals(badge, value))
					return;
				badge = value;
				OnPropertyChanged("Badge");
			}
		}

		public ObservableCollection<SubMenuItem> SubItems { get; private set; }

		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if (Equals(expanded, value))
					return;
				expanded = value;
				OnPropertyChanged("Expanded");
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
}
