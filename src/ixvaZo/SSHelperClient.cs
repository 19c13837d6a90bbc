/*
 * Wraps a native Objective-C class registered as SSHelperClient, plus a ScanFileResult record
 * class, so managed code can send the native object its scanning, quarantine, file removal,
 * firewall and helper-tool messages. Every member follows one path: pick a selector handle cached
 * at type initialization, turn managed arguments into native pointers (strings into temporary
 * NSStrings, delegates into GCHandle pointers through Block), then send the message either to the
 * object itself or to its superclass, depending on IsDirectBinding. The property-style calls
 * return their value when the send returns. The other calls report back through callbacks, where
 * raw pointers are wrapped as NSError, QuarantineItem or AVScanProgressArgs objects before the
 * managed delegate runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Foundation;

using Simple;

namespace ixvaZo
{
	// @interface SSHelperClient : NSObject
	[Register ("SSHelperClient", true)]
	public class SSHelperClient : NSObject
	{
		/// <summary>
		/// Selector names as literal strings. The cached handles below are resolved from identical
		/// literals rather than from these constants, so renaming a selector means changing both
		/// this string and the literal passed to Selector.GetHandle.
		/// </summary>
		const string selAddCallback_ToConnectionWithName_ = "addCallback:toConnectionWithName:";
		const string selAddInterruptedCallback_ = "addInterruptedCallback:";
		const string selAvAbortScanWithCallback_ = "avAbortScanWithCallback:";
		const string selAvAttemptFileRepairWithPath_WithCallback_ = "avAttemptFileRepairWithPath:withCallback:";
		const string selAvGetSDKVersionWithCallback_ = "avGetSDKVersionWithCallback:";
		const string selAvInitWithSDKPath_WithCallback_ = "avInitWithSDKPath:withCallback:";
		const string selAvScanFileWithPath_WithCallback_ = "avScanFileWithPath:withCallback:";
		const string selAvSetScanProgressCallback_ = "avSetScanProgressCallback:";
		const string selAvStartScanDirectoriesWithPaths_WithUserContext_WithCallback_ = "avStartScanDirectoriesWithPaths:withUserContext:withCallback:";
		const string selConnectServiceWithName_WithCallback_ = "connectServiceWithName:withCallback:";
		const string selCreateConnectionWithHost_WithUsername_WithPassword_Using_Called_WithCallback_ = "createConnectionWithHost:withUsername:withPassword:using:called:withCallback:";
		const string selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithOverride_Called_WithCallback_ = "createConnectionWithHost:withUsername:withPassword:using:withOverride:called:withCallback:";
		const string selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithOverride_WithSharedSecret_Called_WithCallback_ = "createConnectionWithHost:withUsername:withPassword:using:withOverride:withSharedSecret:called:withCallback:";
		const string selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithSharedSecret_Called_WithCallback_ = "createConnectionWithHost:withUsername:withPassword:using:withSharedSecret:called:withCallback:";
		const string selDeleteConnectionWithName_WithCallback_ = "deleteConnectionWithName:withCallback:";
		const string selDisableFirewallWithCallback_ = "disableFirewallWithCallback:";
		const string selDisconnectServiceWithName_WithCallback_ = "disconnectServiceWithName:withCallback:";
		const string selDisconnectServiceWithName_WithForceDisconnect_WithCallback_ = "disconnectServiceWithName:withForceDisconnect:withCallback:";
		const string selEnableFirewallWithCallback_ = "enableFirewallWithCallback:";
		const string selFsRemoveItemAtPath_WithCallback_ = "fsRemoveItemAtPath:withCallback:";
		const string selGetConnectionHostnameForConnectionWithName_WithCallback_ = "getConnectionHostnameForConnectionWithName:withCallback:";
		const string selGetConnectionStartForConnectionWithName_WithCallback_ = "getConnectionStartForConnectionWithName:withCallback:";
		const string selGetConnectionStatusForConnectionWithName_WithCallback_ = "getConnectionStatusForConnectionWithName:withCallback:";
		const string selGetFirewallState = "getFirewallState";
		const string selGetHelperToolVersionWithCallback_WithErrorback_ = "getHelperToolVersionWithCallback:withErrorback:";
		const string selHelperToolVersion = "helperToolVersion";
		const string selInstallHelperTool = "installHelperTool";
		const string selInvalidateHelperToolConnection = "invalidateHelperToolConnection";
		const string selQuarantineDeleteWithItem_WithCallback_ = "quarantineDeleteWithItem:withCallback:";
		const string selQuarantineGetItemsWithCallback_ = "quarantineGetItemsWithCallback:";
		const string selQuarantineInitWithQuarantineDir_WithCallback_ = "quarantineInitWithQuarantineDir:withCallback:";
		const string selQuarantineMoveFileWithPath_WithMalwareName_WithMalwareType_WithAdditionalInfo_WithCallback_ = "quarantineMoveFileWithPath:withMalwareName:withMalwareType:withAdditionalInfo:withCallback:";
		const string selQuarantineRestoreWithItem_WithCallback_ = "quarantineRestoreWithItem:withCallback:";
		const string selRunOpenVPNWithHost_WithCertificate_WithMode_WithPingTimeout_WithAvailablePort_WithOvpnFile_WithCallback_ = "runOpenVPNWithHost:withCertificate:withMode:withPingTimeout:withAvailablePort:withOvpnFile:withCallback:";
		const string selRunShellWithScript_WithCallback_ = "runShellWithScript:withCallback:";
		const string selStopAllOpenVPNProcessesWithCallback_ = "stopAllOpenVPNProcessesWithCallback:";

		/// <summary>
		/// Each selector is resolved to a native handle once, when the type is first initialized,
		/// and every send afterwards reuses that handle instead of looking the name up again.
		/// Resolving a name does not check that the native class implements it.
		/// </summary>
		static readonly System.IntPtr selAddCallback_ToConnectionWithName_Handle = ObjCRuntime.Selector.GetHandle ("addCallback:toConnectionWithName:");
		static readonly System.IntPtr selAddInterruptedCallback_Handle = ObjCRuntime.Selector.GetHandle ("addInterruptedCallback:");
		static readonly System.IntPtr selAvAbortScanWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avAbortScanWithCallback:");
		static readonly System.IntPtr selAvAttemptFileRepairWithPath_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avAttemptFileRepairWithPath:withCallback:");
		static readonly System.IntPtr selAvGetSDKVersionWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avGetSDKVersionWithCallback:");
		static readonly System.IntPtr selAvInitWithSDKPath_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avInitWithSDKPath:withCallback:");
		static readonly System.IntPtr selAvScanFileWithPath_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avScanFileWithPath:withCallback:");
		static readonly System.IntPtr selAvSetScanProgressCallback_Handle = ObjCRuntime.Selector.GetHandle ("avSetScanProgressCallback:");
		static readonly System.IntPtr selAvStartScanDirectoriesWithPaths_WithUserContext_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("avStartScanDirectoriesWithPaths:withUserContext:withCallback:");
		static readonly System.IntPtr selConnectServiceWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("connectServiceWithName:withCallback:");
		static readonly System.IntPtr selCreateConnectionWithHost_WithUsername_WithPassword_Using_Called_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("createConnectionWithHost:withUsername:withPassword:using:called:withCallback:");
		static readonly System.IntPtr selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithOverride_Called_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("createConnectionWithHost:withUsername:withPassword:using:withOverride:called:withCallback:");
		static readonly System.IntPtr selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithOverride_WithSharedSecret_Called_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("createConnectionWithHost:withUsername:withPassword:using:withOverride:withSharedSecret:called:withCallback:");
		static readonly System.IntPtr selCreateConnectionWithHost_WithUsername_WithPassword_Using_WithSharedSecret_Called_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("createConnectionWithHost:withUsername:withPassword:using:withSharedSecret:called:withCallback:");
		static readonly System.IntPtr selDeleteConnectionWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("deleteConnectionWithName:withCallback:");
		static readonly System.IntPtr selDisableFirewallWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("disableFirewallWithCallback:");
		static readonly System.IntPtr selDisconnectServiceWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("disconnectServiceWithName:withCallback:");
		static readonly System.IntPtr selDisconnectServiceWithName_WithForceDisconnect_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("disconnectServiceWithName:withForceDisconnect:withCallback:");
		static readonly System.IntPtr selEnableFirewallWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("enableFirewallWithCallback:");
		static readonly System.IntPtr selFsRemoveItemAtPath_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("fsRemoveItemAtPath:withCallback:");
		static readonly System.IntPtr selGetConnectionHostnameForConnectionWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("getConnectionHostnameForConnectionWithName:withCallback:");
		static readonly System.IntPtr selGetConnectionStartForConnectionWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("getConnectionStartForConnectionWithName:withCallback:");
		static readonly System.IntPtr selGetConnectionStatusForConnectionWithName_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("getConnectionStatusForConnectionWithName:withCallback:");
		static readonly System.IntPtr selGetFirewallStateHandle = ObjCRuntime.Selector.GetHandle ("getFirewallState");
		static readonly System.IntPtr selGetHelperToolVersionWithCallback_WithErrorback_Handle = ObjCRuntime.Selector.GetHandle ("getHelperToolVersionWithCallback:withErrorback:");
		static readonly System.IntPtr selHelperToolVersionHandle = ObjCRuntime.Selector.GetHandle ("helperToolVersion");
		static readonly System.IntPtr selInstallHelperToolHandle = ObjCRuntime.Selector.GetHandle ("installHelperTool");
		static readonly System.IntPtr selInvalidateHelperToolConnectionHandle = ObjCRuntime.Selector.GetHandle ("invalidateHelperToolConnection");
		static readonly System.IntPtr selQuarantineDeleteWithItem_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("quarantineDeleteWithItem:withCallback:");
		static readonly System.IntPtr selQuarantineGetItemsWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("quarantineGetItemsWithCallback:");
		static readonly System.IntPtr selQuarantineInitWithQuarantineDir_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("quarantineInitWithQuarantineDir:withCallback:");
		static readonly System.IntPtr selQuarantineMoveFileWithPath_WithMalwareName_WithMalwareType_WithAdditionalInfo_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("quarantineMoveFileWithPath:withMalwareName:withMalwareType:withAdditionalInfo:withCallback:");
		static readonly System.IntPtr selQuarantineRestoreWithItem_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("quarantineRestoreWithItem:withCallback:");
		static readonly System.IntPtr selRunOpenVPNWithHost_WithCertificate_WithMode_WithPingTimeout_WithAvailablePort_WithOvpnFile_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("runOpenVPNWithHost:withCertificate:withMode:withPingTimeout:withAvailablePort:withOvpnFile:withCallback:");
		static readonly System.IntPtr selRunShellWithScript_WithCallback_Handle = ObjCRuntime.Selector.GetHandle ("runShellWithScript:withCallback:");
		static readonly System.IntPtr selStopAllOpenVPNProcessesWithCallback_Handle = ObjCRuntime.Selector.GetHandle ("stopAllOpenVPNProcessesWithCallback:");

		/// <summary>
		/// Looked up by the registered name once. ClassHandle returns it so the runtime can tie
		/// this managed type to the native class of the same name.
		/// </summary>
		static readonly System.IntPtr class_ptr = ObjCRuntime.Class.GetHandle ("SSHelperClient");

		public override System.IntPtr ClassHandle { get { return class_ptr; } }

		/// <summary>
		/// Advanced marks the constructor as meant for binding infrastructure and subclasses rather
		/// than for everyday use in editors.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public SSHelperClient () : base (NSObjectFlag.Empty)
		{
			// True only when the object's runtime type comes from the assembly held in
			// Messaging.this_assembly, which holds for this class itself but not for a subclass
			// declared elsewhere. Every member below branches on this flag, so it must be set
			// before the first send.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// A direct instance sends init to its own handle. InitializeHandle takes the
				// pointer that init returns, because an Objective-C initializer may return a
				// different object from the one allocated.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				// An instance of a subclass from another assembly sends init through SuperHandle,
				// reaching the native superclass implementation, so a managed override of init is
				// not called again from inside itself.
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}


		/// <summary>
		/// For subclasses that create the native object themselves. It only records the binding
		/// mode and sends no init.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected SSHelperClient (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native instance that already exists, given by its handle, such as one delivered
		/// to a callback. No init is sent, so the handle must point to an object that is already
		/// initialized.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal SSHelperClient (System.IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		// -(BOOL)installHelperTool;
		[Export ("installHelperTool")]
		public virtual bool InstallHelperTool ()
		{
			// Returns the native BOOL as a managed bool when the send returns. Unlike most methods
			// here, it takes no callback.
			if (IsDirectBinding) {
				return Messaging.bool_objc_msgSend (this.Handle, selInstallHelperToolHandle);
			} else {
				return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selInstallHelperToolHandle);
			}
		}

		// -(void)invalidateHelperToolConnection;
		[Export ("invalidateHelperToolConnection")]
		public virtual void InvalidateHelperToolConnection ()
		{
			// Takes no callback and returns nothing, so the caller gets no signal of when or
			// whether the connection was torn down.
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selInvalidateHelperToolConnectionHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selInvalidateHelperToolConnectionHandle);
			}
		}

		// @property (readonly, nonatomic) int getFirewallState;
		public virtual int GetFirewallState {
			// -(int)getFirewallState;
			[Export ("getFirewallState")]
			get {
				// Backed by a native method that takes no arguments. The int is handed back raw,
				// with no mapping to named states here, so callers must interpret the value
				// themselves.
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selGetFirewallStateHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selGetFirewallStateHandle);
				}
			}
		}

		// @property (readonly, nonatomic) double helperToolVersion;
		public virtual double HelperToolVersion {
			// -(double)helperToolVersion;
			[Export ("helperToolVersion")]
			get {
				// Each read sends a new message. The value is not cached on the managed side, so
				// two reads can differ if the native object changes in between.
				if (IsDirectBinding) {
					return Messaging.Double_objc_msgSend (this.Handle, selHelperToolVersionHandle);
				} else {
					return Messaging.Double_objc_msgSendSuper (this.SuperHandle, selHelperToolVersionHandle);
				}
			}
		}

		// A block crosses to the native side as a GCHandle of its managed delegate. The native side
		// owns the handle: it frees it once the block will not be called again.
		static IntPtr Block (Delegate block)
		{
			// GCHandle.Alloc with the default Normal type keeps the delegate reachable after this
			// method returns, even though no managed reference to it survives. The returned
			// pointer is what native code later turns back into the delegate. Each call allocates
			// a fresh handle, so passing the same delegate twice yields two handles that must each
			// be freed.
			return GCHandle.ToIntPtr (GCHandle.Alloc (block));
		}

		static IntPtr ErrorBlock (Action<NSError> callback)
		{
			// Adapts a managed Action<NSError> to the raw-pointer form the native side invokes.
			// The error pointer is converted into an NSError wrapper before the caller's delegate
			// runs. The lambda captures the caller's delegate, so that delegate lives exactly as
			// long as the handle does.
			return Block (new Action<IntPtr> (error => callback (ObjCRuntime.Runtime.GetNSObject<NSError> (error))));
		}

		// -(void)addInterruptedCallback:(void (^)(void))callback;
		[Export ("addInterruptedCallback:")]
		public virtual void AddInterruptedCallback (Action callback)
		{
			// The handle is allocated once, before the branch, so the same pointer is sent in
			// either binding mode. Calling this again allocates another handle rather than
			// replacing the earlier one on the managed side.
			var block = Block (callback);
			if (IsDirectBinding) {
				// The block travels as a single pointer argument, which matches the one colon in
				// the selector.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selAddInterruptedCallback_Handle, block);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selAddInterruptedCallback_Handle, block);
			}
		}

		// -(void)avSetScanProgressCallback:(ScanProgressCallback)callback;
		[Export ("avSetScanProgressCallback:")]
		public virtual void AVSetScanCallback (ScanProgressCallbackDelegate callback)
		{
			// The native side calls back with two raw pointers. The first is wrapped as an
			// AVScanProgressArgs object. The second reaches the delegate unchanged as an IntPtr,
			// with no conversion and no lifetime management on the managed side.
			var block = Block (new Action<IntPtr, IntPtr> ((progress, context) => callback (ObjCRuntime.Runtime.GetNSObject<AVScanProgressArgs> (progress), context)));
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selAvSetScanProgressCallback_Handle, block);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selAvSetScanProgressCallback_Handle, block);
			}
		}

		// -(void)avInitWithSDKPath:(NSString *)path withCallback:(void (^)(NSError *))callback;
		[Export ("avInitWithSDKPath:withCallback:")]
		public virtual void AVInit (string path, Action<NSError> callback)
		{
			// CreateNative makes a native NSString from the managed path. This method owns that
			// string and releases it after the send.
			var nspath = NSString.CreateNative (path);
			if (IsDirectBinding) {
				// ErrorBlock is called inside each branch, but only one branch runs, so each call
				// to this method allocates exactly one GCHandle.
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selAvInitWithSDKPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selAvInitWithSDKPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			}
			// Released only after the send has returned. If the native side still needs the path
			// when the callback runs later, it must have kept its own reference by then, because
			// this one is gone once the method exits.
			NSString.ReleaseNative (nspath);
		}

		// -(void)avStartScanDirectoriesWithPaths:(NSArray *)paths withUserContext:(void *)context withCallback:(void (^)(NSError *))callback;
		[Export ("avStartScanDirectoriesWithPaths:withUserContext:withCallback:")]
		public virtual void AVScanDirectories (NSArray paths, IntPtr context, Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// Arguments are evaluated left to right, so paths.Handle is read before ErrorBlock
				// runs. A null paths array therefore throws NullReferenceException before any
				// handle is allocated or any message is sent. The context pointer is passed
				// through untouched: the managed side neither pins nor frees what it points to, so
				// the caller must keep it valid for as long as native code may use it.
				Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, selAvStartScanDirectoriesWithPaths_WithUserContext_WithCallback_Handle, paths.Handle, context, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, selAvStartScanDirectoriesWithPaths_WithUserContext_WithCallback_Handle, paths.Handle, context, ErrorBlock (callback));
			}
		}

		// -(void)avAbortScanWithCallback:(void (^)(NSError *))callback;
		[Export ("avAbortScanWithCallback:")]
		public virtual void AVAbortAllScans (Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// No argument identifies which scan to stop. Only the completion callback is sent.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selAvAbortScanWithCallback_Handle, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selAvAbortScanWithCallback_Handle, ErrorBlock (callback));
			}
		}

		// -(void)avAttemptFileRepairWithPath:(NSString *)path withCallback:(void (^)(NSError *))callback;
		[Export ("avAttemptFileRepairWithPath:withCallback:")]
		public virtual void AVRepairFile (string path, Action<NSError> callback)
		{
			// The path has the same lifetime as in AVInit: a native copy is created here and
			// released once the send returns.
			var nspath = NSString.CreateNative (path);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selAvAttemptFileRepairWithPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selAvAttemptFileRepairWithPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			}
			NSString.ReleaseNative (nspath);
		}

		// -(void)fsRemoveItemAtPath:(NSString *)path withCallback:(void (^)(NSError *))callback;
		[Export ("fsRemoveItemAtPath:withCallback:")]
		public virtual void FSRemoveItemAtPath (string path, Action<NSError> callback)
		{
			// The callback receives only an error. Success and failure must be told apart from
			// that single NSError value, since no other result is delivered.
			var nspath = NSString.CreateNative (path);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selFsRemoveItemAtPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selFsRemoveItemAtPath_WithCallback_Handle, nspath, ErrorBlock (callback));
			}
			NSString.ReleaseNative (nspath);
		}

		// -(void)quarantineInitWithQuarantineDir:(NSString *)dir withCallback:(void (^)(NSError *))callback;
		[Export ("quarantineInitWithQuarantineDir:withCallback:")]
		public virtual void QuarantineInit (string dir, Action<NSError> callback)
		{
			// The directory string is created and released around the send in the same way as the
			// path arguments of the other methods.
			var nsdir = NSString.CreateNative (dir);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selQuarantineInitWithQuarantineDir_WithCallback_Handle, nsdir, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selQuarantineInitWithQuarantineDir_WithCallback_Handle, nsdir, ErrorBlock (callback));
			}
			NSString.ReleaseNative (nsdir);
		}

		// -(void)quarantineGetItemsWithCallback:(void (^)(NSArray<QuarantineItem *> *, NSError *))callback;
		[Export ("quarantineGetItemsWithCallback:")]
		public virtual void QuarantineGetItems (Action<QuarantineItem[], NSError> callback)
		{
			// Both conversions run inside the callback, not here: ArrayFromHandle turns the native
			// NSArray handle into a managed QuarantineItem[], and the error pointer becomes an
			// NSError. Because of this, the conversions run on whichever thread native code
			// invokes the block from.
			var block = Block (new Action<IntPtr, IntPtr> ((items, error) => callback (NSArray.ArrayFromHandle<QuarantineItem> (items), ObjCRuntime.Runtime.GetNSObject<NSError> (error))));
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selQuarantineGetItemsWithCallback_Handle, block);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selQuarantineGetItemsWithCallback_Handle, block);
			}
		}

		// -(void)quarantineMoveFileWithPath:(NSString *)path withMalwareName:(NSString *)name withMalwareType:(NSString *)type withAdditionalInfo:(NSString *)info withCallback:(void (^)(QuarantineItem *, NSError *))callback;
		[Export ("quarantineMoveFileWithPath:withMalwareName:withMalwareType:withAdditionalInfo:withCallback:")]
		public virtual void QuarantineMoveFile (string path, string malwareName, string malwareType, string additionalInfo, Action<QuarantineItem, NSError> callback)
		{
			// All four strings are created before the block and the send, and each is released
			// after the send. Adding a string argument means adding a matching ReleaseNative after
			// the send.
			var nspath = NSString.CreateNative (path);
			var nsname = NSString.CreateNative (malwareName);
			var nstype = NSString.CreateNative (malwareType);
			var nsinfo = NSString.CreateNative (additionalInfo);
			// Wraps the item pointer as a QuarantineItem and the error pointer as an NSError, so
			// the delegate receives both results in one call.
			var block = Block (new Action<IntPtr, IntPtr> ((item, error) => callback (ObjCRuntime.Runtime.GetNSObject<QuarantineItem> (item), ObjCRuntime.Runtime.GetNSObject<NSError> (error))));
			if (IsDirectBinding) {
				// The five pointers must follow the order of the colons in the selector: path,
				// name, type, info, then the block. Swapping two strings would not fail here,
				// because all of them are IntPtr.
				Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, selQuarantineMoveFileWithPath_WithMalwareName_WithMalwareType_WithAdditionalInfo_WithCallback_Handle, nspath, nsname, nstype, nsinfo, block);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, selQuarantineMoveFileWithPath_WithMalwareName_WithMalwareType_WithAdditionalInfo_WithCallback_Handle, nspath, nsname, nstype, nsinfo, block);
			}
			// These releases come after the send, for the same reason as in AVInit: the strings
			// must stay valid until the native method has returned.
			NSString.ReleaseNative (nspath);
			NSString.ReleaseNative (nsname);
			NSString.ReleaseNative (nstype);
			NSString.ReleaseNative (nsinfo);
		}

		// -(void)quarantineDeleteWithItem:(QuarantineItem *)item withCallback:(void (^)(NSError *))callback;
		[Export ("quarantineDeleteWithItem:withCallback:")]
		public virtual void QuarantineDeleteItem (QuarantineItem item, Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// item.Handle is read before ErrorBlock runs, so a null item throws before any
				// GCHandle is allocated. The native method receives the existing native object
				// behind the managed QuarantineItem.
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selQuarantineDeleteWithItem_WithCallback_Handle, item.Handle, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selQuarantineDeleteWithItem_WithCallback_Handle, item.Handle, ErrorBlock (callback));
			}
		}

		// -(void)quarantineRestoreWithItem:(QuarantineItem *)item withCallback:(void (^)(NSError *))callback;
		[Export ("quarantineRestoreWithItem:withCallback:")]
		public virtual void QuarantineRestoreItem (QuarantineItem item, Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// Same argument shape as QuarantineDeleteItem, with the item handle first and the
				// error callback last, matching the order of the selector's two colons.
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selQuarantineRestoreWithItem_WithCallback_Handle, item.Handle, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selQuarantineRestoreWithItem_WithCallback_Handle, item.Handle, ErrorBlock (callback));
			}
		}

		// -(void)enableFirewallWithCallback:(void (^)(NSError *))callback;
		[Export ("enableFirewallWithCallback:")]
		public virtual void EnableFirewallWithCallback (Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// The enable and disable methods differ only in the selector they send. Each
				// passes a single error callback and no other argument.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selEnableFirewallWithCallback_Handle, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selEnableFirewallWithCallback_Handle, ErrorBlock (callback));
			}
		}

		// -(void)disableFirewallWithCallback:(void (^)(NSError *))callback;
		[Export ("disableFirewallWithCallback:")]
		public virtual void DisableFirewallWithCallback (Action<NSError> callback)
		{
			if (IsDirectBinding) {
				// Like EnableFirewallWithCallback, it returns nothing directly; the outcome
				// arrives only through the callback's NSError.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selDisableFirewallWithCallback_Handle, ErrorBlock (callback));
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selDisableFirewallWithCallback_Handle, ErrorBlock (callback));
			}
		}
	}

	// @interface ScanFileResult : NSObject
	[Register ("ScanFileResult", true)]
	public class ScanFileResult : NSObject
	{
		/// <summary>
		/// Each property has a getter selector and a setter selector. Each setter name is built as
		/// "set", then the property name capitalized, then a trailing colon, the way Objective-C
		/// names property setters.
		/// </summary>
		const string selAdditionalInfo = "additionalInfo";
		const string selFileName = "fileName";
		const string selFilePath = "filePath";
		const string selIsMalware = "isMalware";
		const string selMalwareName = "malwareName";
		const string selMalwareType = "malwareType";
		const string selRepairRequired = "repairRequired";
		const string selSetAdditionalInfo_ = "setAdditionalInfo:";
		const string selSetFileName_ = "setFileName:";
		const string selSetFilePath_ = "setFilePath:";
		const string selSetIsMalware_ = "setIsMalware:";
		const string selSetMalwareName_ = "setMalwareName:";
		const string selSetMalwareType_ = "setMalwareType:";
		const string selSetRepairRequired_ = "setRepairRequired:";

		/// <summary>
		/// Resolved once at type initialization, as in SSHelperClient, and shared by every
		/// ScanFileResult instance.
		/// </summary>
		static readonly System.IntPtr selAdditionalInfoHandle = ObjCRuntime.Selector.GetHandle ("additionalInfo");
		static readonly System.IntPtr selFileNameHandle = ObjCRuntime.Selector.GetHandle ("fileName");
		static readonly System.IntPtr selFilePathHandle = ObjCRuntime.Selector.GetHandle ("filePath");
		static readonly System.IntPtr selIsMalwareHandle = ObjCRuntime.Selector.GetHandle ("isMalware");
		static readonly System.IntPtr selMalwareNameHandle = ObjCRuntime.Selector.GetHandle ("malwareName");
		static readonly System.IntPtr selMalwareTypeHandle = ObjCRuntime.Selector.GetHandle ("malwareType");
		static readonly System.IntPtr selRepairRequiredHandle = ObjCRuntime.Selector.GetHandle ("repairRequired");
		static readonly System.IntPtr selSetAdditionalInfo_Handle = ObjCRuntime.Selector.GetHandle ("setAdditionalInfo:");
		static readonly System.IntPtr selSetFileName_Handle = ObjCRuntime.Selector.GetHandle ("setFileName:");
		static readonly System.IntPtr selSetFilePath_Handle = ObjCRuntime.Selector.GetHandle ("setFilePath:");
		static readonly System.IntPtr selSetIsMalware_Handle = ObjCRuntime.Selector.GetHandle ("setIsMalware:");
		static readonly System.IntPtr selSetMalwareName_Handle = ObjCRuntime.Selector.GetHandle ("setMalwareName:");
		static readonly System.IntPtr selSetMalwareType_Handle = ObjCRuntime.Selector.GetHandle ("setMalwareType:");
		static readonly System.IntPtr selSetRepairRequired_Handle = ObjCRuntime.Selector.GetHandle ("setRepairRequired:");

		/// <summary>
		/// Ties this managed type to the native class registered as ScanFileResult.
		/// </summary>
		static readonly System.IntPtr class_ptr = ObjCRuntime.Class.GetHandle ("ScanFileResult");

		public override System.IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public ScanFileResult () : base (NSObjectFlag.Empty)
		{
			// Same binding-mode check as in SSHelperClient: direct sends for this exact type,
			// sends through SuperHandle for subclasses declared in another assembly.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}


		/// <summary>
		/// Lets subclasses create the native object themselves. No init is sent here.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected ScanFileResult (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an existing native ScanFileResult, such as one received from native code, without
		/// sending init.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal ScanFileResult (System.IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		// @property (copy, nonatomic) NSString * additionalInfo;
		public virtual string AdditionalInfo {
			[Export ("additionalInfo")]
			get {
				if (IsDirectBinding) {
					// FromHandle builds an immutable managed string from the returned NSString.
					// The value is a snapshot, and later native changes to the property do not
					// update a string already read.
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selAdditionalInfoHandle));
				} else {
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAdditionalInfoHandle));
				}
			}
			[Export ("setAdditionalInfo:")]
			set {
				// Null is rejected before any native string is created. A failed set therefore
				// leaves the native property unchanged and allocates nothing.
				if (value == null)
					throw new System.ArgumentNullException ("value");
				// The temporary NSString is released once the setter send returns. The property is
				// declared copy above, so the native object keeps its own copy rather than this
				// temporary.
				var nsvalue = Foundation.NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetAdditionalInfo_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetAdditionalInfo_Handle, nsvalue);
				}
				Foundation.NSString.ReleaseNative (nsvalue);
			}
		}

		// @property (copy, nonatomic) NSString * fileName;
		public virtual string FileName {
			[Export ("fileName")]
			get {
				if (IsDirectBinding) {
					// Returns a managed snapshot of the native file name, built the same way as
					// AdditionalInfo.
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selFileNameHandle));
				} else {
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFileNameHandle));
				}
			}
			[Export ("setFileName:")]
			set {
				// Null is refused here too, before any native string is created.
				if (value == null)
					throw new System.ArgumentNullException ("value");
				var nsvalue = Foundation.NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFileName_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFileName_Handle, nsvalue);
				}
				Foundation.NSString.ReleaseNative (nsvalue);
			}
		}

		// @property (copy, nonatomic) NSString * filePath;
		public virtual string FilePath {
			[Export ("filePath")]
			get {
				if (IsDirectBinding) {
					// Each read sends the getter again and converts the result, so repeated reads
					// allocate new managed strings.
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selFilePathHandle));
				} else {
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFilePathHandle));
				}
			}
			[Export ("setFilePath:")]
			set {
				// Same null rule as the other string setters; the check happens before any native
				// allocation.
				if (value == null)
					throw new System.ArgumentNullException ("value");
				var nsvalue = Foundation.NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFilePath_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFilePath_Handle, nsvalue);
				}
				Foundation.NSString.ReleaseNative (nsvalue);
			}
		}

		// @property (nonatomic) BOOL isMalware;
		public virtual bool IsMalware {
			[Export ("isMalware")]
			get {
				if (IsDirectBinding) {
					// BOOL converts straight to bool. The bool setter needs no null check because
					// a value type cannot be null.
					return Messaging.bool_objc_msgSend (this.Handle, selIsMalwareHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsMalwareHandle);
				}
			}
			[Export ("setIsMalware:")]
			set {
				if (IsDirectBinding) {
					// The bool goes out as a plain value, so no native object is created or
					// released around this send.
					Messaging.void_objc_msgSend_bool (this.Handle, selSetIsMalware_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsMalware_Handle, value);
				}
			}
		}

		// @property (copy, nonatomic) NSString * malwareName;
		public virtual string MalwareName {
			[Export ("malwareName")]
			get {
				if (IsDirectBinding) {
					// Read through the same getter pattern as the other string properties, using
					// the cached malwareName handle.
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selMalwareNameHandle));
				} else {
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMalwareNameHandle));
				}
			}
			[Export ("setMalwareName:")]
			set {
				// Null names are refused with ArgumentNullException, so clearing this property is
				// not possible through this setter.
				if (value == null)
					throw new System.ArgumentNullException ("value");
				var nsvalue = Foundation.NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetMalwareName_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetMalwareName_Handle, nsvalue);
				}
				Foundation.NSString.ReleaseNative (nsvalue);
			}
		}

		// @property (copy, nonatomic) NSString * malwareType;
		public virtual string MalwareType {
			[Export ("malwareType")]
			get {
				if (IsDirectBinding) {
					// Converted to a managed string on every read, like MalwareName.
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selMalwareTypeHandle));
				} else {
					return Foundation.NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMalwareTypeHandle));
				}
			}
			[Export ("setMalwareType:")]
			set {
				// The same null rule as the other string setters; only non-null values reach the
				// native setter.
				if (value == null)
					throw new System.ArgumentNullException ("value");
				var nsvalue = Foundation.NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetMalwareType_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetMalwareType_Handle, nsvalue);
				}
				Foundation.NSString.ReleaseNative (nsvalue);
			}
		}

		// @property (nonatomic) BOOL repairRequired;
		public virtual bool RepairRequired {
			[Export ("repairRequired")]
			get {
				if (IsDirectBinding) {
					// Read with a fresh send each time, as for IsMalware.
					return Messaging.bool_objc_msgSend (this.Handle, selRepairRequiredHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRepairRequiredHandle);
				}
			}
			[Export ("setRepairRequired:")]
			set {
				if (IsDirectBinding) {
					// Sent as a plain BOOL value with no temporary native object to release.
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRepairRequired_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRepairRequired_Handle, value);
				}
			}
		}
	}
}
