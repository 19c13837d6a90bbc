/*
 * Holds a nullable, tri-state group check value and raises a change notification only when the
 * value actually changes.
 */
using System;
using Engine.Mac;


namespace Model.Base
{
	public class BaseGroupItem : BaseListItem
	{
		bool? groupChecked = false;

		public BaseGroupItem ()
		{
		}
		public bool? GroupChecked {
			get { 
				return groupChecked; 
			}
			set { 
				if (groupChecked.Equals (value)) {
					return;
				}
				groupChecked = value;
				OnPropertyChanged ("GroupChecked");
			}
		}
	}
}
