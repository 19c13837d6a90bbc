/*
 * Managed wrappers over four Objective-C classes that already exist in native code: one measures a
 * directory's size, one handles login items with their stored app paths and icons, one scans
 * folders for duplicate files, and the last is the item type that scan reports. Each wrapper
 * caches its native class handle. Each method checks its arguments, turns managed strings into
 * temporary native strings, sends one selector through Simple.Messaging, converts the result back
 * to a managed type, and releases the temporary strings. Every instance decides once, while it is
 * being constructed, whether calls go to its own handle or to its superclass. duplicateFileItem
 * objects are never constructed here; they arrive as native pointers handed to the
 * GetDuplicateFiles callback and are wrapped at that point.
 */
namespace SystemToolsNative {
    using System;
    using System.ComponentModel;
    using AppKit;
    using Foundation;
    using ObjCRuntime;
    using Messaging = Simple.Messaging;
    
    
    /// <summary>
    /// Passing true to Register marks this as a wrapper for an Objective-C class that already
    /// exists, so the runtime binds to it and does not register a new native class.
    /// </summary>
    [Register("FastDirectory", true)]
    public class FastDirectory : NSObject {
        
        /// <summary>
        /// Resolved once, when the type initializes, so a call skips the name lookup. Selector
        /// names are case-sensitive and must match the native method exactly, including the
        /// trailing colon that marks its one argument.
        /// </summary>
        private static readonly System.IntPtr selCalculateDirectorySize_Handle = Selector.GetHandle("calculateDirectorySize:");

        private const string selCalculateDirectorySize_ = "calculateDirectorySize:";

        /// <summary>
        /// Looked up by name when the type initializes; ClassHandle returns it so the runtime
        /// allocates and recognizes instances as the native FastDirectory class.
        /// </summary>
        static readonly System.IntPtr class_ptr = Class.GetHandle("FastDirectory");

        public override System.IntPtr ClassHandle { get { return class_ptr; } }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Export("init")]
        public FastDirectory() : 
                base(NSObjectFlag.Empty) {
            // The assignment inside the condition both stores the flag and tests it. It is true
            // only when the runtime type is declared in the same assembly as
            // Messaging.this_assembly. A subclass from another assembly gets false and sends init
            // to the superclass, so its own export of the same selector is not entered again.
            // NSObjectFlag.Empty keeps the base constructor from running init itself, and
            // InitializeHandle adopts the pointer that init returns.
            if ((this.IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly))) {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
            }
            else {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
            }
        }
        
        /// <summary>
        /// Chaining constructor for subclasses that perform their own initialization; it records
        /// the binding mode and sends no message.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected FastDirectory(NSObjectFlag t) : 
                base(t) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        /// <summary>
        /// Wraps a native object that already exists, for example when Runtime.GetNSObject meets a
        /// pointer of this class; no init is sent.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal FastDirectory(IntPtr handle) : 
                base(handle) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        [Export("calculateDirectorySize:")]
        public virtual long CalculateDirectorySize(string path) {
            // Checked before any native string is created, so a null path throws with nothing left
            // to release.
            if ((path == null)) {
                throw new System.ArgumentNullException("path");
            }
            // The native string copy lives only for this call and is released once the result has
            // been read, so the native side must retain it if it keeps it.
            IntPtr pathPtr = NSString.CreateNative(path);
            long ret;
            if ((this.IsDirectBinding)) {
                // The native method returns a 64-bit integer, which is taken directly as the long
                // result.
                ret = Messaging.Int64_objc_msgSend_IntPtr(this.Handle, selCalculateDirectorySize_Handle, pathPtr);
            }
            else {
                ret = Messaging.Int64_objc_msgSendSuper_IntPtr(this.SuperHandle, selCalculateDirectorySize_Handle, pathPtr);
            }
            NSString.ReleaseNative(pathPtr);
            return ret;
        }
    }
    
    [Register("LoginItems", true)]
    public class LoginItems : NSObject {
        
        /// <summary>
        /// Selector casing differs across this class: AddItem:, GetItems and VerifyPlistFile begin
        /// with a capital letter, while setAppPath:, setItemName: and setItemPath: do not. Each
        /// handle must keep the exact native spelling.
        /// </summary>
        private static readonly System.IntPtr selAddItem_Handle = Selector.GetHandle("AddItem:");

        private static readonly System.IntPtr selGetAppPathFromPlist_Handle = Selector.GetHandle("GetAppPathFromPlist:");

        private static readonly System.IntPtr selGetIconReference_Handle = Selector.GetHandle("GetIconReference:");

        private static readonly System.IntPtr selGetIconReferenceFromPath_Handle = Selector.GetHandle("GetIconReferenceFromPath:");

        private static readonly System.IntPtr selGetItemPath_Handle = Selector.GetHandle("GetItemPath:");

        private static readonly System.IntPtr selGetItemsHandle = Selector.GetHandle("GetItems");

        private static readonly System.IntPtr selGetItemsFromPlistHandle = Selector.GetHandle("GetItemsFromPlist");

        private static readonly System.IntPtr selItemNameHandle = Selector.GetHandle("ItemName");

        private static readonly System.IntPtr selItemPathHandle = Selector.GetHandle("ItemPath");

        private static readonly System.IntPtr selRemoveItem_Handle = Selector.GetHandle("RemoveItem:");

        private static readonly System.IntPtr selSetAppPath_Handle = Selector.GetHandle("setAppPath:");

        private static readonly System.IntPtr selSetAppPathToPlist_AppPath_Handle = Selector.GetHandle("SetAppPathToPlist:AppPath:");

        private static readonly System.IntPtr selSetItemName_Handle = Selector.GetHandle("setItemName:");

        private static readonly System.IntPtr selSetItemPath_Handle = Selector.GetHandle("setItemPath:");

        private static readonly System.IntPtr selVerifyPlistFileHandle = Selector.GetHandle("VerifyPlistFile");

        private const string selAddItem_ = "AddItem:";

        private const string selGetAppPathFromPlist_ = "GetAppPathFromPlist:";

        private const string selGetIconReference_ = "GetIconReference:";

        private const string selGetIconReferenceFromPath_ = "GetIconReferenceFromPath:";

        private const string selGetItemPath_ = "GetItemPath:";

        private const string selGetItems = "GetItems";

        private const string selGetItemsFromPlist = "GetItemsFromPlist";

        private const string selItemName = "ItemName";

        private const string selItemPath = "ItemPath";

        private const string selRemoveItem_ = "RemoveItem:";

        private const string selSetAppPath_ = "setAppPath:";

        private const string selSetAppPathToPlist_AppPath_ = "SetAppPathToPlist:AppPath:";

        private const string selSetItemName_ = "setItemName:";

        private const string selSetItemPath_ = "setItemPath:";

        private const string selVerifyPlistFile = "VerifyPlistFile";


        /// <summary>
        /// Same role as in FastDirectory: ClassHandle returns this so instances are created as the
        /// native LoginItems class.
        /// </summary>
        static readonly System.IntPtr class_ptr = Class.GetHandle("LoginItems");

        public override System.IntPtr ClassHandle { get { return class_ptr; } }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Export("init")]
        public LoginItems() : 
                base(NSObjectFlag.Empty) {
            // Same binding rule as in FastDirectory's init. Direct instances send to Handle, and
            // subclasses from other assemblies send to SuperHandle.
            if ((this.IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly))) {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
            }
            else {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected LoginItems(NSObjectFlag t) : 
                base(t) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal LoginItems(IntPtr handle) : 
                base(handle) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        [Export("AddItem:")]
        public virtual void AddItem(string AppName) {
            // Every string-taking method here rejects null before it creates a native string.
            if ((AppName == null)) {
                throw new System.ArgumentNullException("AppName");
            }
            // The temporary native string is released after the send, because the native method
            // reads it during the call.
            IntPtr namePtr = NSString.CreateNative(AppName);
            if ((this.IsDirectBinding)) {
                Messaging.void_objc_msgSend_IntPtr(this.Handle, selAddItem_Handle, namePtr);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selAddItem_Handle, namePtr);
            }
            NSString.ReleaseNative(namePtr);
        }

        [Export("GetAppPathFromPlist:")]
        public virtual string GetAppPathFromPlist(string AppName) {
            if ((AppName == null)) {
                throw new System.ArgumentNullException("AppName");
            }
            IntPtr namePtr = NSString.CreateNative(AppName);
            string ret;
            if ((this.IsDirectBinding)) {
                // NSString.FromHandle copies the returned native string into a managed string, and
                // a zero pointer becomes null.
                ret = NSString.FromHandle(Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, selGetAppPathFromPlist_Handle, namePtr));
            }
            else {
                ret = NSString.FromHandle(Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, selGetAppPathFromPlist_Handle, namePtr));
            }
            NSString.ReleaseNative(namePtr);
            return ret;
        }

        [Export("GetIconReference:")]
        public virtual NSImage GetIconReference(string AppName) {
            if ((AppName == null)) {
                throw new System.ArgumentNullException("AppName");
            }
            IntPtr namePtr = NSString.CreateNative(AppName);
            NSImage ret;
            if ((this.IsDirectBinding)) {
                // Runtime.GetNSObject returns the existing managed wrapper for the pointer, or
                // creates one; a zero pointer gives null.
                ret = Runtime.GetNSObject<NSImage>(Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, selGetIconReference_Handle, namePtr));
            }
            else {
                ret = Runtime.GetNSObject<NSImage>(Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, selGetIconReference_Handle, namePtr));
            }
            NSString.ReleaseNative(namePtr);
            return ret;
        }

        [Export("GetIconReferenceFromPath:")]
        public virtual NSImage GetIconReferenceFromPath(string AppPath) {
            if ((AppPath == null)) {
                throw new System.ArgumentNullException("AppPath");
            }
            // Same conversion as GetIconReference, except that the argument sent is a path rather
            // than a name.
            IntPtr pathPtr = NSString.CreateNative(AppPath);
            NSImage ret;
            if ((this.IsDirectBinding)) {
                ret = Runtime.GetNSObject<NSImage>(Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, selGetIconReferenceFromPath_Handle, pathPtr));
            }
            else {
                ret = Runtime.GetNSObject<NSImage>(Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, selGetIconReferenceFromPath_Handle, pathPtr));
            }
            NSString.ReleaseNative(pathPtr);
            return ret;
        }

        [Export("GetItemPath:")]
        public virtual string GetItemPath(string AppName) {
            if ((AppName == null)) {
                throw new System.ArgumentNullException("AppName");
            }
            IntPtr namePtr = NSString.CreateNative(AppName);
            string ret;
            if ((this.IsDirectBinding)) {
                ret = NSString.FromHandle(Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, selGetItemPath_Handle, namePtr));
            }
            else {
                ret = NSString.FromHandle(Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, selGetItemPath_Handle, namePtr));
            }
            NSString.ReleaseNative(namePtr);
            return ret;
        }

        public virtual NSString[] Items {
            [Export("GetItems")]
            get {
                NSString[] ret;
                if ((this.IsDirectBinding)) {
                    // NSArray.ArrayFromHandle builds a new managed array with an NSString wrapper
                    // for each element of the returned native array, so every read of Items sends
                    // the selector again.
                    ret = NSArray.ArrayFromHandle<NSString>(Messaging.IntPtr_objc_msgSend(this.Handle, selGetItemsHandle));
                }
                else {
                    ret = NSArray.ArrayFromHandle<NSString>(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selGetItemsHandle));
                }
                return ret;
            }
        }

        public virtual NSString[] ItemsFromPlist {
            [Export("GetItemsFromPlist")]
            get {
                NSString[] ret;
                if ((this.IsDirectBinding)) {
                    // Same conversion as Items, with its own selector, so the two lists come from
                    // separate native calls.
                    ret = NSArray.ArrayFromHandle<NSString>(Messaging.IntPtr_objc_msgSend(this.Handle, selGetItemsFromPlistHandle));
                }
                else {
                    ret = NSArray.ArrayFromHandle<NSString>(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selGetItemsFromPlistHandle));
                }
                return ret;
            }
        }

        public virtual NSString ItemName {
            [Export("ItemName")]
            get {
                NSString ret;
                if ((this.IsDirectBinding)) {
                    // Kept as an NSString wrapper instead of being converted to a managed string,
                    // unlike GetItemPath.
                    ret = Runtime.GetNSObject<NSString>(Messaging.IntPtr_objc_msgSend(this.Handle, selItemNameHandle));
                }
                else {
                    ret = Runtime.GetNSObject<NSString>(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selItemNameHandle));
                }
                return ret;
            }
        }

        /// <summary>
        /// This is the read side of SetItemPath, typed as the NSUrl that the setter takes.
        /// </summary>
        public virtual NSUrl ItemPath {
            [Export("ItemPath")]
            get {
                NSUrl ret;
                if ((this.IsDirectBinding)) {
                    // Wrapped as NSUrl through Runtime.GetNSObject, and a zero pointer gives null.
                    ret = Runtime.GetNSObject<NSUrl>(Messaging.IntPtr_objc_msgSend(this.Handle, selItemPathHandle));
                }
                else {
                    ret = Runtime.GetNSObject<NSUrl>(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selItemPathHandle));
                }
                return ret;
            }
        }

        [Export("RemoveItem:")]
        public virtual void RemoveItem(string AppName) {
            if ((AppName == null)) {
                throw new System.ArgumentNullException("AppName");
            }
            // Same create, send, release sequence as AddItem, with the remove selector.
            IntPtr namePtr = NSString.CreateNative(AppName);
            if ((this.IsDirectBinding)) {
                Messaging.void_objc_msgSend_IntPtr(this.Handle, selRemoveItem_Handle, namePtr);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selRemoveItem_Handle, namePtr);
            }
            NSString.ReleaseNative(namePtr);
        }

        [Export("setAppPath:")]
        public virtual void SetAppPath(string input) {
            if ((input == null)) {
                throw new System.ArgumentNullException("input");
            }
            // The argument is sent as a native string and released afterwards, like the other
            // string setters.
            IntPtr pathPtr = NSString.CreateNative(input);
            if ((this.IsDirectBinding)) {
                Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetAppPath_Handle, pathPtr);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetAppPath_Handle, pathPtr);
            }
            NSString.ReleaseNative(pathPtr);
        }

        [Export("SetAppPathToPlist:AppPath:")]
        public virtual void SetAppPathToPlist(string ApplicationName, string AppUrl) {
            if ((ApplicationName == null)) {
                throw new System.ArgumentNullException("ApplicationName");
            }
            // Both arguments are checked before either native string exists, so a null second
            // argument throws with nothing allocated.
            if ((AppUrl == null)) {
                throw new System.ArgumentNullException("AppUrl");
            }
            IntPtr applicationNamePtr = NSString.CreateNative(ApplicationName);
            IntPtr appUrlPtr = NSString.CreateNative(AppUrl);
            if ((this.IsDirectBinding)) {
                // The arguments follow the selector's labels: the application name fills
                // SetAppPathToPlist: and the URL string fills AppPath:.
                Messaging.void_objc_msgSend_IntPtr_IntPtr(this.Handle, selSetAppPathToPlist_AppPath_Handle, applicationNamePtr, appUrlPtr);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr_IntPtr(this.SuperHandle, selSetAppPathToPlist_AppPath_Handle, applicationNamePtr, appUrlPtr);
            }
            // Both temporaries are released only after the send returns, because the native method
            // needs both during the call.
            NSString.ReleaseNative(applicationNamePtr);
            NSString.ReleaseNative(appUrlPtr);
        }

        [Export("setItemName:")]
        public virtual void SetItemName(string input) {
            if ((input == null)) {
                throw new System.ArgumentNullException("input");
            }
            // Same create, send, release sequence as SetAppPath.
            IntPtr namePtr = NSString.CreateNative(input);
            if ((this.IsDirectBinding)) {
                Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetItemName_Handle, namePtr);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetItemName_Handle, namePtr);
            }
            NSString.ReleaseNative(namePtr);
        }

        [Export("setItemPath:")]
        public virtual void SetItemPath(NSUrl input) {
            if ((input == null)) {
                throw new System.ArgumentNullException("input");
            }
            if ((this.IsDirectBinding)) {
                // An NSUrl already has a native object, so its handle is passed directly; no
                // temporary is created and nothing is released. The managed reference held by
                // input keeps that object alive for the call.
                Messaging.void_objc_msgSend_IntPtr(this.Handle, selSetItemPath_Handle, input.Handle);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSetItemPath_Handle, input.Handle);
            }
        }

        /// <summary>
        /// Takes no argument and returns nothing; everything this method does happens in the native
        /// method.
        /// </summary>
        [Export("VerifyPlistFile")]
        public virtual void VerifyPlistFile() {
            if ((this.IsDirectBinding)) {
                Messaging.void_objc_msgSend(this.Handle, selVerifyPlistFileHandle);
            }
            else {
                Messaging.void_objc_msgSendSuper(this.SuperHandle, selVerifyPlistFileHandle);
            }
        }
    }

    /// <summary>
    /// Groups the files under the given folders by content. The native side calls the callback once
    /// per group on the calling thread, so an exception thrown by the callback ends the scan.
    /// </summary>
    [Register("duplicateFile", true)]
    public class duplicateFile : NSObject {

        /// <summary>
        /// Two-argument selector: the native array of paths comes first, then the pointer that
        /// stands for the callback.
        /// </summary>
        private static readonly System.IntPtr selGetDuplicateFiles_WithCallback_Handle = Selector.GetHandle("getDuplicateFiles:withCallback:");

        /// <summary>
        /// ClassHandle returns this so instances are allocated as the native duplicateFile class.
        /// </summary>
        static readonly System.IntPtr class_ptr = Class.GetHandle("duplicateFile");

        public override System.IntPtr ClassHandle { get { return class_ptr; } }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Export("init")]
        public duplicateFile() : 
                base(NSObjectFlag.Empty) {
            // Same binding rule as the other init constructors in this file.
            if ((this.IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly))) {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
            }
            else {
                this.InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
            }
        }

        /// <summary>
        /// Wraps an existing native object; no init is sent.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal duplicateFile(IntPtr handle) : 
                base(handle) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        /// <summary>
        /// The block crosses as a GCHandle of the managed delegate; the native side frees it when
        /// the scan ends.
        /// </summary>
        [Export("getDuplicateFiles:withCallback:")]
        public virtual void GetDuplicateFiles(string[] paths, Action<duplicateFileItem> callback) {
            if ((paths == null)) {
                throw new System.ArgumentNullException("paths");
            }
            // NSArray.FromStrings builds a native array holding one NSString per managed string;
            // its Handle is the first argument sent.
            NSArray pathsArray = NSArray.FromStrings(paths);
            // The user callback is wrapped in an Action<IntPtr> that turns each native item
            // pointer into a duplicateFileItem through Runtime.GetNSObject, which relies on that
            // class's IntPtr constructor, and then calls the callback with it. GCHandle.Alloc
            // keeps the delegate from being collected while only a pointer to it exists, and
            // ToIntPtr gives the value sent as the second argument.
            IntPtr block = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(new Action<IntPtr>(item => callback(Runtime.GetNSObject<duplicateFileItem>(item)))));
            if ((this.IsDirectBinding)) {
                // The method returns when this send returns; it gives no result of its own.
                Messaging.void_objc_msgSend_IntPtr_IntPtr(this.Handle, selGetDuplicateFiles_WithCallback_Handle, pathsArray.Handle, block);
            }
            else {
                Messaging.void_objc_msgSendSuper_IntPtr_IntPtr(this.SuperHandle, selGetDuplicateFiles_WithCallback_Handle, pathsArray.Handle, block);
            }
        }
    }

    /// <summary>
    /// One group of files with the same content, as duplicateFile reports it: the first file
    /// (Name, Path, Size) and the paths of its copies (Dupfile).
    /// </summary>
    [Register("duplicateFileItem", true)]
    public class duplicateFileItem : NSObject {

        /// <summary>
        /// ClassHandle returns this so wrappers created from native pointers are tied to the native
        /// duplicateFileItem class.
        /// </summary>
        static readonly System.IntPtr class_ptr = Class.GetHandle("duplicateFileItem");

        public override System.IntPtr ClassHandle { get { return class_ptr; } }

        /// <summary>
        /// The only constructor, so managed code gets these objects only by wrapping native
        /// pointers, for example inside the GetDuplicateFiles callback.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal duplicateFileItem(IntPtr handle) : 
                base(handle) {
            this.IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
        }

        /// <summary>
        /// Unlike the cached handles in the other classes, this helper resolves the selector name
        /// on each call. It chooses Handle or SuperHandle by the same flag and returns the raw
        /// pointer for the caller to convert.
        /// </summary>
        private IntPtr Send(string selector) {
            if ((this.IsDirectBinding)) {
                return Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle(selector));
            }
            return Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle(selector));
        }

        /// <summary>
        /// Counterpart of Send for the numeric properties; the native value is read as a 64-bit
        /// integer.
        /// </summary>
        private long SendInt64(string selector) {
            if ((this.IsDirectBinding)) {
                return Messaging.Int64_objc_msgSend(this.Handle, Selector.GetHandle(selector));
            }
            return Messaging.Int64_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle(selector));
        }

        public virtual string Name {
            // Converted with NSString.FromHandle, so a zero pointer from the native side gives
            // null.
            [Export("Name")]
            get { return NSString.FromHandle(this.Send("Name")); }
        }

        public virtual string Path {
            [Export("Path")]
            get { return NSString.FromHandle(this.Send("Path")); }
        }

        public virtual long Size {
            [Export("Size")]
            get { return this.SendInt64("Size"); }
        }

        /// <summary>
        /// Read as a 64-bit value in the same way as Size.
        /// </summary>
        public virtual long TotalDupSize {
            [Export("TotalDupSize")]
            get { return this.SendInt64("TotalDupSize"); }
        }

        /// <summary>
        /// Read through the 64-bit send and then cast to int; in an unchecked context the cast
        /// keeps only the low 32 bits, so 4294967298 would become 2.
        /// </summary>
        public virtual int NumDuplicates {
            [Export("NumDuplicates")]
            get { return (int)this.SendInt64("NumDuplicates"); }
        }

        public virtual NSObject[] Dupfile {
            // Elements come back as general NSObject wrappers; callers cast them, for example to
            // NSString, to read the copies' paths.
            [Export("Dupfile")]
            get { return NSArray.ArrayFromHandle<NSObject>(this.Send("Dupfile")); }
        }

        public virtual NSImage ItemIcon {
            // Wrapped through Runtime.GetNSObject, so a zero pointer gives null and an object
            // already wrapped keeps the same managed instance.
            [Export("ItemIcon")]
            get { return Runtime.GetNSObject<NSImage>(this.Send("ItemIcon")); }
        }
    }
}
