/*
 * Lays out a horizontal row of 150×200 item views, each vertically centred. Padding views go
 * before, between and after the items, and each one is tied to the width of the first, so the
 * spare width is split evenly. SetModel clears the earlier items and subviews, so each call
 * rebuilds the row from scratch.
 */
using System;
using Foundation;
using AppKit;
using System.Collections.Generic;
using Extensions;

namespace View
{
	[Register("CircularProgressTrackerView")]
	public class CircularProgressTrackerView : NSView
	{
		List<CircularProgressItem> _items = new List<CircularProgressItem>();

		public CircularProgressTrackerView()
		{
		}
			
		public CircularProgressTrackerView (IntPtr handle) : base (handle)
		{
		}

		public void SetModel(params CircularProgressItem[] items)
		{
			_items.Clear ();
			this.RemoveAllSubviews ();
			var padding = new NSView ();
			var firstPadding = padding;
			AddSubview (padding);
			padding.BuildConstraint().H().LeadingSpace(0).Build ();
			var first = false;
			ProgressItemView last = null;
			foreach (var item in items)
			{
				_items.Add (item);
				if (!first)
					first = true;
				else
				{
					padding = new NSView ();
					AddSubview (padding);
					// A multiplier of 1 makes each gap equal to the first padding, so three items
					// give four equal gaps.
					padding.ApplyWidthConstraint (firstPadding, 1);
					padding.BuildConstraint().H().LeadingSpace(0, last).Build ();
				}
				var v = new ProgressItemView ();
				AddSubview (v);
				v.BuildConstraint().H().Width(150).LeadingSpace(0, padding).V().Height(200).Center().Build();
				v.Item = item;
				last = v;
			}
			padding = new NSView ();
			AddSubview (padding);
			padding.ApplyWidthConstraint (firstPadding, 1);
			// The last padding is pinned to the trailing edge, which closes the horizontal chain
			// of constraints.
			padding.BuildConstraint ().H ().LeadingSpace (0, last).TrailingSpace(0).Build ();
		}
	}
}
