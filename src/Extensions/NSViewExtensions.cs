using System;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace Extensions
{
	public static class NSViewExtensions
	{
		public static ConstraintBuilder BuildConstraint (this NSView view)
		{
			return new ConstraintBuilder (view);
		}

		/// <summary>
		/// Makes view as wide as other times multiplier, plus constant.
		/// </summary>
		public static void ApplyWidthConstraint (this NSView view, NSView other, double multiplier = 1, double constant = 0)
		{
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			NSLayoutConstraint.Create (view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, other, NSLayoutAttribute.Width, (nfloat)multiplier, (nfloat)constant).Active = true;
		}

		/// <summary>
		/// The constraint placing the view's leading edge. When none exists yet, one pinning it at
		/// its current offset in the superview is added, so the result is never null.
		/// </summary>
		public static NSLayoutConstraint GetLeadingConstraint (this NSView view)
		{
			var found = Find (view, NSLayoutAttribute.Leading, false);
			if (found != null)
				return found;

			view.TranslatesAutoresizingMaskIntoConstraints = false;
			found = NSLayoutConstraint.Create (view, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, view.Superview, NSLayoutAttribute.Leading, 1, view.Frame.X);
			found.Active = true;
			return found;
		}

		/// <summary>
		/// The fixed height constraint of the view. When none exists yet, one holding its current
		/// height is added, so the result is never null.
		/// </summary>
		public static NSLayoutConstraint GetHeightConstraint (this NSView view)
		{
			var found = Find (view, NSLayoutAttribute.Height, true);
			if (found != null)
				return found;

			view.TranslatesAutoresizingMaskIntoConstraints = false;
			found = NSLayoutConstraint.Create (view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, view.Frame.Height);
			found.Active = true;
			return found;
		}

		static NSLayoutConstraint Find (NSView view, NSLayoutAttribute attribute, bool constantOnly)
		{
			var all = view.Constraints.AsEnumerable ();
			if (view.Superview != null)
				all = all.Concat (view.Superview.Constraints);

			return all.FirstOrDefault (c => c.FirstItem == view && c.FirstAttribute == attribute && (!constantOnly || c.SecondItem == null))
				?? all.FirstOrDefault (c => !constantOnly && c.SecondItem == view && c.SecondAttribute == attribute);
		}

		public static void RemoveAllSubviews (this NSView view)
		{
			foreach (var subview in view.Subviews)
				subview.RemoveFromSuperview ();
		}

		/// <summary>
		/// Moves the layer's anchor point (0.5, 0.5 is the centre) without moving the layer on
		/// screen, e.g. so a rotation turns about the centre.
		/// </summary>
		public static void FixAnchorPoint (this NSView view, CGPoint anchorPoint)
		{
			var layer = view.Layer;
			var frame = layer.Frame;
			layer.AnchorPoint = anchorPoint;
			layer.Position = new CGPoint (frame.X + frame.Width * anchorPoint.X, frame.Y + frame.Height * anchorPoint.Y);
		}
	}
}
