/*
 * Wraps a native QuarantineItem object and reads its properties by sending Objective-C messages to
 * the instance. An instance is made either by decoding from an NSCoder or by adopting an existing
 * native handle. Both constructors set IsDirectBinding, which every getter checks to choose
 * between messaging the object itself or its superclass. All properties here are read-only.
 */
using System;
using System.ComponentModel;
using Foundation;
using AppKit;
using ObjCRuntime;

using Simple;

namespace ixvaZo
{
	// @interface QuarantineItem : NSObject <NSSecureCoding>
	[Register ("QuarantineItem", true)]
	public class QuarantineItem : NSObject, INSSecureCoding
	{
		/// <summary>
		/// The native class handle is looked up once by name, and ClassHandle returns it to tie
		/// this managed type to the Objective-C class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("QuarantineItem");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		// -(instancetype)initWithCoder:(NSCoder *)coder;
		[Export ("initWithCoder:")]
		[DesignatedInitializer]
		public QuarantineItem (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// This is true only when the runtime type is declared in this binding's assembly. A
			// subclass declared elsewhere gets false, so its calls go through the superclass
			// implementation.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// initWithCoder: is sent natively, and the returned pointer is handed to
				// InitializeHandle to bind it to this object.
				InitializeHandle (Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal QuarantineItem (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Shared reader for the string properties: it sends the selector with no arguments and
		/// converts the returned NSString handle into a managed string.
		/// </summary>
		string GetString (string selector)
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle (selector)));
			} else {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle (selector)));
			}
		}

		// @property (copy, nonatomic) NSString * Id;
		public virtual string Id {
			[Export ("Id")]
			get { return GetString ("Id"); }
		}

		// @property (copy, nonatomic) NSString * OriginalPath;
		public virtual string OriginalPath {
			[Export ("OriginalPath")]
			get { return GetString ("OriginalPath"); }
		}

		// @property (copy, nonatomic) NSString * QuarantineDir;
		public virtual string QuarantineDir {
			[Export ("QuarantineDir")]
			get { return GetString ("QuarantineDir"); }
		}

		// @property (copy, nonatomic) NSString * MalwareName;
		public virtual string MalwareName {
			[Export ("MalwareName")]
			get { return GetString ("MalwareName"); }
		}

		// @property (copy, nonatomic) NSString * MalwareType;
		public virtual string MalwareType {
			[Export ("MalwareType")]
			get { return GetString ("MalwareType"); }
		}

		// @property (copy, nonatomic) NSString * AdditionalInfo;
		public virtual string AdditionalInfo {
			[Export ("AdditionalInfo")]
			get { return GetString ("AdditionalInfo"); }
		}

		// @property (nonatomic) int QuarantineTime;
		public virtual int QuarantineTime {
			[Export ("QuarantineTime")]
			get {
				// QuarantineTime returns a plain int, so it uses the int-returning messaging call
				// instead of GetString.
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, Selector.GetHandle ("QuarantineTime"));
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("QuarantineTime"));
				}
			}
		}
	}
}
