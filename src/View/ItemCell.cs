/*
 * The base table cell for list items. BindItem subscribes the cell to an item's PropertyChanged.
 * Each change name is forwarded to the ItemPropertyChanged callback, and Highlighted changes
 * become calls to the virtual DidHighlight or DidUnhighlight. A cell built with divider set also
 * gets a one-point line along its bottom.
 */
using System;
using System.ComponentModel;
using Foundation;
using AppKit;
using Engine.Mac;
using Extensions;
using CoreGraphics;
using Util;

namespace View
{
	public class ItemCell : NSTableCellView
	{
		public bool Highlightable { get; set; } = true;

		public Action<string> ItemPropertyChanged;

		public ItemCell (NSCoder coder) : base (coder)
		{
		}

		public ItemCell (NSObjectFlag t) : base (t)
		{
		}

		public ItemCell (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Only this constructor sets Divider, so cells built from a nib or a handle never get the
		/// line, even though AwakeFromNib runs Initialize.
		/// </summary>
		public ItemCell(bool divider = false)
		{
			Divider = divider;
			Initialize ();
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Initialize ();
		}

		void Initialize()
		{
			if (Divider)
			{
				var divider = new NSView { WantsLayer = true };
				this.AddSubview (divider);
				divider.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;
				divider.BuildConstraint ().H().FillParent ().V ().BottomSpace (0).Height (1).Build();
			}
		}
			
		public virtual void Item_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (ItemPropertyChanged != null)
				ItemPropertyChanged (e.PropertyName);

			// Highlightable gates only this change path. BindItem applies the item's highlight
			// state whatever the flag is.
			if (e.PropertyName == "Highlighted" && Highlightable)
			{
				if (Item.Highlighted)
				{
					DidHighlight ();
				}
				else
				{
					DidUnhighlight ();
				}
			}
		}

		private bool Divider;

		public BaseListItem Item { get; private set; }

		/// <summary>
		/// The item must not be null, because its Highlighted value is read. Unsubscribing from the
		/// previous item stops a reused cell from reacting to the item it showed before.
		/// </summary>
		public void BindItem(BaseListItem item)
		{
			// Each bind first resets the cell to unhighlighted and then applies the new item's
			// state.
			DidUnhighlight ();

			if (Item != null)
			{
				Item.PropertyChanged -= Item_PropertyChanged;
			}

			Item = item;

			if (Item.Highlighted)
			{
				DidHighlight ();
			}
			else
			{
				DidUnhighlight ();
			}

			Item.PropertyChanged += Item_PropertyChanged;
		}

		public virtual void DidHighlight()
		{
		}

		public virtual void DidUnhighlight()
		{
		}
	}
}
