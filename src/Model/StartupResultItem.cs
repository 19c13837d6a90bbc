/*
 * Wraps one startup item as a list row. The checkbox maps to the item's desired active state, and
 * the title, version and size are derived from the wrapped item on every read.
 */
using System;
using Engine.Mac;
using SystemToolsMac.StartupItems;
using GetText;
using Utilizr.Conversion;
using Util;

namespace Model
{
	public class StartupResultItem: BaseListItem
	{

	    public  SystemToolsMac.StartupItems.StartupItemsItem Item;

        public override bool Checked
		{
            get
            {
                return Item.IsActiveDesiredState;
            }
            set
            {
                // Ticking changes the desired state, which makes a change pending until saved.
                Item.IsActiveDesiredState = value;
                // Title is raised too because it depends on ChangesPending, which the new desired
                // state can flip, adding or removing the "(Modified)" suffix.
                OnPropertyChanged ("Checked", "Title");
            }
		}

        public string Title
        {
            get
            {
                return Item.ChangesPending ? 
                    L._("{0} (Modified)", Item.DisplayName) : 
                    Item.DisplayName;
            }
        }

        public string Version
        {
            get
            {
                return AppsHelper.GetVersionForApp (Item.AppPath);
            }
        }

        public string Size
        {
            get
            {
                return Item.Size.ToBytesString ();
            }
        }
	}
}
