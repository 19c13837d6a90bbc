/*
 * Wraps the native AVScanProgressArgs object that a scan progress callback receives, so managed
 * code can read the current file, the file count, the malware found and the end state of a scan.
 * Each getter sends its cached selector to the native object and converts the reply. Strings go
 * through NSString.FromHandle, counts come back as 64-bit integers, flags as bools, and the
 * malware list as a ScanFileResult array. Every read messages the native object again.
 */
using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

using Simple;

namespace ixvaZo
{
	// typedef void (^ScanProgressCallback)(AVScanProgressArgs *progress, void *context);
	public delegate void ScanProgressCallbackDelegate (AVScanProgressArgs progress, IntPtr context);

	// @interface AVScanProgressArgs : NSObject
	[Register ("AVScanProgressArgs", true)]
	public class AVScanProgressArgs : NSObject
	{
		/// <summary>
		/// Selector handles are looked up once and reused for every read. Each string must match
		/// the native getter's name.
		/// </summary>
		static readonly IntPtr selCurrentFileHandle = Selector.GetHandle ("currentFile");
		static readonly IntPtr selFilesScannedHandle = Selector.GetHandle ("filesScanned");
		static readonly IntPtr selMalwareCountHandle = Selector.GetHandle ("malwareCount");
		static readonly IntPtr selMalwareItemsHandle = Selector.GetHandle ("malwareItems");
		static readonly IntPtr selCompleteHandle = Selector.GetHandle ("complete");
		static readonly IntPtr selWasAbortedHandle = Selector.GetHandle ("wasAborted");

		/// <summary>
		/// The native class is found by name, and ClassHandle returns it so that this managed type
		/// is paired with that class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("AVScanProgressArgs");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal AVScanProgressArgs (IntPtr handle) : base (handle)
		{
			// This is true only when the object's concrete type comes from the assembly held in
			// Messaging.this_assembly. For a type from any other assembly, the getters send their
			// messages to the superclass implementation through SuperHandle.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		// @property (readonly, nonatomic) NSString * currentFile;
		public virtual string CurrentFile {
			[Export ("currentFile")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selCurrentFileHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selCurrentFileHandle));
				}
			}
		}

		// @property (readonly, nonatomic) long long filesScanned;
		public virtual long FilesScanned {
			[Export ("filesScanned")]
			get {
				if (IsDirectBinding) {
					// The native long long maps onto a C# long, so counts pass through without
					// narrowing.
					return Messaging.Int64_objc_msgSend (this.Handle, selFilesScannedHandle);
				} else {
					return Messaging.Int64_objc_msgSendSuper (this.SuperHandle, selFilesScannedHandle);
				}
			}
		}

		// @property (readonly, nonatomic) long long malwareCount;
		public virtual long MalwareCount {
			[Export ("malwareCount")]
			get {
				if (IsDirectBinding) {
					return Messaging.Int64_objc_msgSend (this.Handle, selMalwareCountHandle);
				} else {
					return Messaging.Int64_objc_msgSendSuper (this.SuperHandle, selMalwareCountHandle);
				}
			}
		}

		// @property (readonly, nonatomic) NSArray<ScanFileResult *> * malwareItems;
		public virtual ScanFileResult[] MalwareItems {
			[Export ("malwareItems")]
			get {
				if (IsDirectBinding) {
					// ArrayFromHandle gives one managed ScanFileResult wrapper per element of the
					// returned NSArray.
					return NSArray.ArrayFromHandle<ScanFileResult> (Messaging.IntPtr_objc_msgSend (this.Handle, selMalwareItemsHandle));
				} else {
					return NSArray.ArrayFromHandle<ScanFileResult> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMalwareItemsHandle));
				}
			}
		}

		// @property (readonly, nonatomic) BOOL complete;
		public virtual bool Complete {
			[Export ("complete")]
			get {
				if (IsDirectBinding) {
					// Read this together with WasAborted: each is its own native property, and
					// this binding derives neither from the other.
					return Messaging.bool_objc_msgSend (this.Handle, selCompleteHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selCompleteHandle);
				}
			}
		}

		// @property (readonly, nonatomic) BOOL wasAborted;
		public virtual bool WasAborted {
			[Export ("wasAborted")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selWasAbortedHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selWasAbortedHandle);
				}
			}
		}
	}
}
