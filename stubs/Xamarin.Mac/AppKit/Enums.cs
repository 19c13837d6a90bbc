// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;

namespace AppKit
{
	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
	public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }
	[Flags]
	public enum NSTrackingAreaOptions : ulong
	{
		MouseEnteredAndExited = 1, MouseMoved = 2, CursorUpdate = 4, ActiveWhenFirstResponder = 16, ActiveInKeyWindow = 32,
		ActiveInActiveApp = 64, ActiveAlways = 128, AssumeInside = 256, InVisibleRect = 512, EnabledDuringMouseDrag = 1024
	}
	public enum NSCompositingOperation : ulong { Clear, Copy, SourceOver, SourceIn, SourceOut, SourceAtop }
	[Flags]
	public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8, FullSizeContentView = 1 << 15 }
	public enum NSTableViewColumnAutoresizingStyle : ulong { None = 0, Uniform, Sequential, ReverseSequential, LastColumnOnly, FirstColumnOnly, UniformColumnAutoresizingStyle = Uniform }
	[Flags]
	public enum NSTableColumnResizing : ulong { None = 0, Autoresizing = 1, UserResizingMask = 2 }
	[Flags]
	public enum NSStringDrawingOptions : ulong { UsesLineFragmentOrigin = 1, UsesFontLeading = 2, TruncatesLastVisibleLine = 32 }
	public enum NSStackViewGravity : long { Top = 1, Leading = 1, Center = 2, Bottom = 3, Trailing = 3 }
	public enum NSLineBreakMode : ulong { ByWordWrapping = 0, CharWrapping, Clipping, TruncatingHead, TruncatingTail, TruncatingMiddle }
	public enum NSFocusRingType : ulong { Default = 0, None = 1, Exterior = 2 }
	public enum NSCellImagePosition : ulong { NoImage = 0, ImageOnly, ImageLeft, ImageRight, ImageBelow, ImageAbove, ImageOverlaps }
	public enum NSUnderlineStyle : long { None = 0, Single = 1, Thick = 2, Double = 9 }
	public enum NSImageScale : ulong { ProportionallyDown = 0, AxesIndependently, None, ProportionallyUpOrDown }
	public enum NSWindowOrderingMode : long { Below = -1, Out, Above }
	[Flags]
	public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }
	public enum NSTableViewSelectionHighlightStyle : long { None = -1, Regular = 0, SourceList = 1 }
	[Flags]
	public enum NSTableViewAnimation : ulong { None = 0, Fade = 1, Gap = 2, SlideUp = 16, SlideDown = 32, SlideLeft = 48, SlideRight = 64 }
	[Flags]
	public enum NSTableViewGridStyle : ulong { None = 0, SolidVerticalLine = 1, SolidHorizontalLine = 2 }
	public enum NSProgressIndicatorStyle : ulong { Bar = 0, Spinning = 1 }
	public enum NSBoxType : ulong { NSBoxPrimary = 0, NSBoxSecondary, NSBoxSeparator, NSBoxOldStyle, NSBoxCustom, Primary = 0, Separator = 2, Custom = 4 }
	public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now, Later }
	public enum NSWindowTitleVisibility : long { Visible = 0, Hidden = 1 }
	public enum NSWindowButton : ulong { CloseButton, MiniaturizeButton, ZoomButton, ToolbarButton, DocumentIconButton }
	public enum NSStatusItemLength { Variable = -1, Square = -2 }
	public enum NSScrollerStyle : long { Legacy = 0, Overlay }
	public enum NSScrollerPart : ulong { None = 0, DecrementPage, Knob, IncrementPage, DecrementLine, IncrementLine, KnobSlot }
	public enum NSScrollerKnobStyle : long { Default = 0, Dark, Light }
	public enum NSLineCapStyle : ulong { Butt = 0, Round, Square }
	[Flags]
	public enum NSFontSymbolicTraits : int { ItalicTrait = 1, BoldTrait = 2 }
	[Flags]
	public enum NSEventModifierMask : ulong { ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20 }
	public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff, Toggle, Switch, Radio, MomentaryChange, OnOff, MomentaryPushIn }
	public enum NSAlertButtonReturn : long { First = 1000, Second, Third }

	public static class NSFontWeight
	{
		public static nfloat Light => (nfloat) (-0.4);
		public static nfloat Regular => 0;
		public static nfloat Medium => (nfloat) 0.23;
	}
}
