/*
 * Keeps a menu of top-level items, one per MenuType value, each with sub-items, and tracks which
 * entries are selected, expanded and active. Select and UnsafeSelect update those flags across
 * every item and raise Selected for the chosen entry. SafeSelect chains the two, and the static
 * GetItem lookups always read the lazily created shared Instance, not any instance built with the
 * public constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Model
{
    public class Menu
    {
        static Menu _instance;
        /// <summary>
        /// Created on first read with no locking.
        /// </summary>
        public static Menu Instance {
            get {
                if (_instance == null) {
                    _instance = new Menu();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Builds the item list in the enum's declaration order.
        /// </summary>
        public Menu()
        {
            Items = new List<MenuItem>();
            foreach (MenuType menuType in Enum.GetValues(typeof(MenuType))) {
                Items.Add(new MenuItem(menuType, menuType.SubMenu()) { Title = menuType.Title() });   
            }
        }

        public List<MenuItem> Items { get; private set; }

        public event EventHandler<MenuSelectedEventArgs> Selected;

        public void Select(MenuType type, bool manuallyAddRemoveSubitems = true)
        {
            // Single throws if more than one item is expanded; when none is, prev is MenuType's
            // default value rather than null.
            var prev = Items.Where(p => p.Expanded).Select(p => p.Type).SingleOrDefault();

            foreach (var item in Items) {
                item.Selected = item.Type == type;
                item.Expanded = item.Type == type;

                foreach (var subitem in item.SubItems) {
                    subitem.Selected = false;
                }

                // Only the item matching type gets here, so at most one top-level entry ends up
                // active, and every sub-item is left unselected.
                if (item.Expanded && item.Selected) {
                    Activate(item);
                }

                if (item.Selected) {
                    OnSelected(item.Type, manuallyAddRemoveSubitems: manuallyAddRemoveSubitems, removeFrom: prev);
                }
            }
        }

        /// <summary>
        /// Raises Selected twice: once from Select for the parent, then once for the sub-item if
        /// the parent contains it.
        /// </summary>
        public void SafeSelect(MenuSubType type, MenuType parent)
        {
            Select(parent);
            UnsafeSelect(type, parent);
        }

        /// <summary>
        /// No top-level item stays selected; if parent has no sub-item of this type, nothing is
        /// activated and no event is raised.
        /// </summary>
        public void UnsafeSelect(MenuSubType type, MenuType parent)
        {
            foreach (var item in Items) {
                item.Selected = false;
                item.Expanded = item.Type == parent;

                foreach (var subitem in item.SubItems) {
                    subitem.Selected = item.Expanded && type == subitem.MenuType;
                    if (subitem.Selected) {
                        Activate(subitem);
                        OnSelected(parent, subType: type, manuallyAddRemoveSubitems: false);
                    }
                }
            }
        }

        /// <summary>
        /// Clears every sub-item's Active flag, so a top-level and a sub-item are never active
        /// together after this call.
        /// </summary>
        public void Activate(MenuItem item)
        {
            foreach (var toplevel in Items) {
                if (toplevel.SubItems != null) {
                    foreach (var subitem in toplevel.SubItems) {
                        subitem.Active = false;
                    }
                }

                toplevel.Active = toplevel == item;
            }
        }

        public void Activate(SubMenuItem item)
        {
            foreach (var toplevel in Items) {
                toplevel.Active = false;
                if (toplevel.SubItems != null) {
                    foreach (var subitem in toplevel.SubItems) {
                        subitem.Active = item == subitem;
                    }
                }
            }
        }

        public static MenuItem GetItem(MenuType menuType)
        {
            // Single throws if no item, or more than one item, has this type.
            return Instance.Items.Single(p => p.Type == menuType);
        }

        public static SubMenuItem GetItem(MenuType root, MenuSubType subType)
        {
            return GetItem(root).SubItems.Single(p => p.MenuType == subType);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnSelected(MenuType topLevelType, MenuSubType? subType = null, bool manuallyAddRemoveSubitems = true, MenuType? removeFrom = null)
        {
            if (Selected == null)
                return;
            Selected(this, new MenuSelectedEventArgs(topLevelType, subType, manuallyAddRemoveSubitems, removeFrom));
        }
    }
}
