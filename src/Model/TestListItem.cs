/*
 * A list item with title, icon and detail strings. Each setter stores only a value that differs
 * from the current one and then raises the base class's property-changed notification under that
 * property's name.
 */
using System;
using Engine.Mac;

namespace Model
{
	public class TestListItem : BaseListItem
	{
		public TestListItem () : base()
		{
		}
			
		string _title;

		public string Title
		{
			get { return _title; }
			set
			{
				if (string.Equals(_title, value))
					return;

				_title = value;
				OnPropertyChanged("Title");
			}
		}

		string _icon;

		public string Icon
		{
			get { return _icon; }
			set
			{
				if (string.Equals(_icon, value))
					return;

				_icon = value;
				OnPropertyChanged("Icon");
			}
		}

		string _detail;

		public string Detail
		{
			get { return _detail; }
			set
			{
				if (string.Equals(_detail, value))
					return;

				_detail = value;
				OnPropertyChanged("Detail");
			}
		}
	}
}
