/*
 * Table cell that fills itself with a SeverityBar, inset 5 points on the trailing side. The bar is
 * built by the parameterless constructor or by AwakeFromNib; the handle and coder constructors
 * leave Bar null until then.
 */
using System;
using AppKit;
using CoreGraphics;
using Extensions;
using Util;

namespace View
{
	public class SeverityCell : ItemCell
	{
		public SeverityCell () : base(false)
		{
			Initialize ();
		}
		
		public SeverityCell (IntPtr handle) : base (handle)
		{
		}
		
		[Foundation.Export ("initWithCoder:")]
		public SeverityCell (Foundation.NSCoder coder) : base (coder)
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}
		
		public virtual void BuildView ()
		{
			
		}			
		
		void Initialize(){
			Bar = new SeverityBar.SeverityBar ();
			AddSubview(Bar);

			Bar.BuildConstraint ().H ().LeadingSpace(0).TrailingSpace (5).V ().FillParent ().Build ();
		}

		public SeverityBar.SeverityBar Bar { get; private set; }
	}
}
