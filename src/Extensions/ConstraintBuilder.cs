using System;
using System.Collections.Generic;
using AppKit;

namespace Extensions
{
	/// <summary>
	/// Collects layout constraints for one view: H() and V() pick the axis that FillParent and
	/// Center apply to, and a null relative view means the superview. Build activates them all.
	/// </summary>
	public class ConstraintBuilder
	{
		readonly NSView _view;
		readonly List<NSLayoutConstraint> _constraints = new List<NSLayoutConstraint> ();
		bool _vertical;

		public ConstraintBuilder (NSView view)
		{
			_view = view;
		}

		public ConstraintBuilder H ()
		{
			_vertical = false;
			return this;
		}

		public ConstraintBuilder V ()
		{
			_vertical = true;
			return this;
		}

		ConstraintBuilder Add (NSLayoutAttribute attribute, NSView other, NSLayoutAttribute otherAttribute, nfloat constant)
		{
			_constraints.Add (NSLayoutConstraint.Create (_view, attribute, NSLayoutRelation.Equal, other ?? _view.Superview, otherAttribute, 1, constant));
			return this;
		}

		ConstraintBuilder AddFromOther (NSView other, NSLayoutAttribute otherAttribute, NSLayoutAttribute attribute, nfloat constant)
		{
			_constraints.Add (NSLayoutConstraint.Create (other ?? _view.Superview, otherAttribute, NSLayoutRelation.Equal, _view, attribute, 1, constant));
			return this;
		}

		/// <summary>
		/// Leading and trailing edges (top and bottom on V) inset from the superview by padding.
		/// </summary>
		public ConstraintBuilder FillParent (nfloat padding = default (nfloat))
		{
			if (_vertical)
				return TopSpace (padding).BottomSpace (padding);
			return LeadingSpace (padding).TrailingSpace (padding);
		}

		/// <summary>
		/// Space after the trailing edge of view, or after the superview's leading edge.
		/// </summary>
		public ConstraintBuilder LeadingSpace (nfloat space = default (nfloat), NSView view = null)
		{
			return Add (NSLayoutAttribute.Leading, view, view == null ? NSLayoutAttribute.Leading : NSLayoutAttribute.Trailing, space);
		}

		/// <summary>
		/// Space before the leading edge of view, or before the superview's trailing edge. Made as
		/// "view.Leading (or superview.Trailing) = this.Trailing + space".
		/// </summary>
		public ConstraintBuilder TrailingSpace (nfloat space = default (nfloat), NSView view = null)
		{
			return AddFromOther (view, view == null ? NSLayoutAttribute.Trailing : NSLayoutAttribute.Leading, NSLayoutAttribute.Trailing, space);
		}

		/// <summary>
		/// Space below the bottom edge of view, or below the superview's top edge.
		/// </summary>
		public ConstraintBuilder TopSpace (nfloat space = default (nfloat), NSView view = null)
		{
			return Add (NSLayoutAttribute.Top, view, view == null ? NSLayoutAttribute.Top : NSLayoutAttribute.Bottom, space);
		}

		/// <summary>
		/// Space above the top edge of view, or above the superview's bottom edge. Made as
		/// "view.Top (or superview.Bottom) = this.Bottom + space".
		/// </summary>
		public ConstraintBuilder BottomSpace (nfloat space = default (nfloat), NSView view = null)
		{
			return AddFromOther (view, view == null ? NSLayoutAttribute.Bottom : NSLayoutAttribute.Top, NSLayoutAttribute.Bottom, space);
		}

		public ConstraintBuilder Width (nfloat width)
		{
			_constraints.Add (NSLayoutConstraint.Create (_view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, width));
			return this;
		}

		public ConstraintBuilder Height (nfloat height)
		{
			_constraints.Add (NSLayoutConstraint.Create (_view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, height));
			return this;
		}

		/// <summary>
		/// Centres on the current axis in view (or the superview), moved by offset.
		/// </summary>
		public ConstraintBuilder Center (NSView view = null, nfloat offset = default (nfloat))
		{
			var attribute = _vertical ? NSLayoutAttribute.CenterY : NSLayoutAttribute.CenterX;
			return Add (attribute, view, attribute, offset);
		}

		public void Build ()
		{
			_view.TranslatesAutoresizingMaskIntoConstraints = false;
			NSLayoutConstraint.ActivateConstraints (_constraints.ToArray ());
			_constraints.Clear ();
		}

		public void FillParentAndBuild ()
		{
			H ().FillParent ().V ().FillParent ().Build ();
		}
	}
}
