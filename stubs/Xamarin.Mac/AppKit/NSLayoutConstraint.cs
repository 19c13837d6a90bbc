// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using Foundation;

namespace AppKit
{
	public class NSLayoutConstraint : NSObject
	{
		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			return new NSLayoutConstraint {
				FirstItem = view1, FirstAttribute = attribute1, Relation = relation,
				SecondItem = view2, SecondAttribute = attribute2, Multiplier = multiplier, Constant = constant
			};
		}

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, nfloat multiplier, nfloat constant)
		{
			return Create (view1, attribute1, relation, null, NSLayoutAttribute.NoAttribute, multiplier, constant);
		}

		public static void ActivateConstraints (NSLayoutConstraint [] constraints)
		{
			foreach (var c in constraints)
				c.Active = true;
		}

		internal NSView Owner;

		public virtual NSObject FirstItem { get; private set; }
		public virtual NSLayoutAttribute FirstAttribute { get; private set; }
		public virtual NSLayoutRelation Relation { get; private set; }
		public virtual NSObject SecondItem { get; private set; }
		public virtual NSLayoutAttribute SecondAttribute { get; private set; }
		public virtual nfloat Multiplier { get; private set; }
		public virtual nfloat Constant { get; set; }
		public virtual NSLayoutConstraint Animator => this;

		/// <summary>
		/// Activating only stores the constraint on the nearest common ancestor of its views and
		/// nothing is ever solved; AppKit lays views out from active constraints and throws when
		/// the views share no ancestor, while this code falls back to the first view.
		/// </summary>
		public virtual bool Active {
			get => Owner != null;
			set {
				if (value == Active)
					return;
				if (value)
					CommonAncestor ()?.AddConstraint (this);
				else
					Owner.RemoveConstraint (this);
			}
		}

		internal bool Involves (NSView v) => FirstItem == v || SecondItem == v;

		NSView CommonAncestor ()
		{
			var a = FirstItem as NSView;
			var b = SecondItem as NSView;
			if (b == null)
				return a;
			if (a == null)
				return b;
			for (var x = a; x != null; x = x.Superview)
				for (var y = b; y != null; y = y.Superview)
					if (x == y)
						return x;
			return a;
		}
	}

	public enum NSLayoutAttribute : long
	{
		NoAttribute = 0, Left = 1, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterX, CenterY, LastBaseline, Baseline = LastBaseline, FirstBaseline
	}

	public enum NSLayoutRelation : long
	{
		LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1
	}

	public enum NSLayoutConstraintOrientation : long
	{
		Horizontal = 0, Vertical = 1
	}

	public enum NSLayoutPriority
	{
		Required = 1000, DefaultHigh = 750, DragThatCanResizeWindow = 510, WindowSizeStayPut = 500, DragThatCannotResizeWindow = 490, DefaultLow = 250, FittingSizeCompression = 50
	}
}
