/*
 * Native-registered NSView created from a handle or a nib coder; both constructors call an empty
 * Initialize.
 */
using System;
using System.CodeDom.Compiler;
using Model;
using Foundation;
using AppKit;

namespace GUI.Mac {
	[Register("GenericConfirmList")]
	public class GenericConfirmList : NSView
	{
		public GenericConfirmList (IntPtr handle) : base (handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public GenericConfirmList (NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize()
		{
		}
	}
}
