// Stand-in for the Objective-C runtime's message sending (objc_msgSend / objc_msgSendSuper) that the
// bindings in src/ixvaZo and src/SystemToolsNative call. Each message goes to a managed stand-in of
// the receiver's native class, picked by the class name; objects the native side creates get managed
// peers of the bindings' classes. A block crosses as a GCHandle of its delegate, owned by the callee.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;

namespace Simple
{
	public static class Messaging
	{
		// The assembly whose binding classes are direct bindings: the one that defines the helper's binding.
		public static readonly Assembly this_assembly = AppDomain.CurrentDomain.GetAssemblies ().First (a => a.GetType ("ixvaZo.SSHelperClient") != null);

		static readonly ConcurrentDictionary<string, Type> peerTypes = new ConcurrentDictionary<string, Type> ();

		static readonly ConditionalWeakTable<NSObject, NativeObject> natives = new ConditionalWeakTable<NSObject, NativeObject> ();

		// Keeps the last object returned on this thread alive until the caller has read it (an autorelease pool of one).
		[ThreadStatic] static NSObject returned;

		static object Send (IntPtr receiver, IntPtr selector, params object [] args)
		{
			var self = Runtime.GetNSObject (receiver);
			var native = natives.GetValue (self, s => NativeObject.Create (Class.Lookup (s.ClassHandle)));
			return native.Send (self, Selector.Lookup (selector), args);
		}

		static IntPtr Return (object value)
		{
			// Only the latest returned object per thread is held, unlike an autorelease pool,
			// which keeps every autoreleased object until the pool drains.
			returned = value is string s ? new NSString (s) : (NSObject) value;
			return returned?.Handle ?? IntPtr.Zero;
		}

		internal static NSObject NewObject (string className, Dictionary<string, object> values)
		{
			var peer = (NSObject) Activator.CreateInstance (peerTypes.GetOrAdd (className, n => this_assembly.GetTypes ().First (t => t.GetCustomAttribute<RegisterAttribute> (false)?.Name == n)), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { Runtime.AllocHandle () }, null);
			natives.Add (peer, new PropertyBag (values));
			return peer;
		}

		internal static object Value (IntPtr obj, string property)
		{
			natives.TryGetValue (Runtime.GetNSObject (obj), out var native);
			return ((PropertyBag) native).Get (property);
		}

		internal static string String (object handle) => NSString.FromHandle ((IntPtr) handle);

		internal static T Block<T> (object handle, bool release = true) where T : Delegate
		{
			var h = GCHandle.FromIntPtr ((IntPtr) handle);
			var block = (T) h.Target;
			if (release)
				h.Free ();
			return block;
		}

		internal static void CallErrorBlock (object block, string error)
		{
			var e = error == null ? null : new NSError (new NSString ("Simple"), 1, NSDictionary.FromObjectAndKey (new NSString (error), new NSString ("NSLocalizedDescription")));
			Block<Action<IntPtr>> (block) (e?.Handle ?? IntPtr.Zero);
			GC.KeepAlive (e);
		}

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector) => Return (Send (receiver, selector));
		/// <summary>
		/// Unlike objc_msgSendSuper, which takes an objc_super structure and runs the superclass's
		/// method, this treats the receiver as the object itself and dispatches exactly as
		/// objc_msgSend does.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Return (Send (receiver, selector));
		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Return (Send (receiver, selector, arg1));
		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Return (Send (receiver, selector, arg1));
		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector) => Convert.ToBoolean (Send (receiver, selector));
		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Convert.ToBoolean (Send (receiver, selector));
		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector) => Convert.ToInt32 (Send (receiver, selector));
		public static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Convert.ToInt32 (Send (receiver, selector));
		public static long Int64_objc_msgSend (IntPtr receiver, IntPtr selector) => Convert.ToInt64 (Send (receiver, selector));
		public static long Int64_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Convert.ToInt64 (Send (receiver, selector));
		public static long Int64_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Convert.ToInt64 (Send (receiver, selector, arg1));
		public static long Int64_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Convert.ToInt64 (Send (receiver, selector, arg1));
		public static double Double_objc_msgSend (IntPtr receiver, IntPtr selector) => Convert.ToDouble (Send (receiver, selector));
		public static double Double_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Convert.ToDouble (Send (receiver, selector));
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector) => Send (receiver, selector);
		public static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector) => Send (receiver, selector);
		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1) => Send (receiver, selector, arg1);
		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1) => Send (receiver, selector, arg1);
		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Send (receiver, selector, arg1);
		public static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => Send (receiver, selector, arg1);
		public static void void_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2) => Send (receiver, selector, arg1, arg2);
		public static void void_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2) => Send (receiver, selector, arg1, arg2);
		public static void void_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => Send (receiver, selector, arg1, arg2, arg3);
		public static void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => Send (receiver, selector, arg1, arg2, arg3);
		public static void void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5) => Send (receiver, selector, arg1, arg2, arg3, arg4, arg5);
		public static void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5) => Send (receiver, selector, arg1, arg2, arg3, arg4, arg5);
	}

	// The native side of one object: answers the messages its class implements.
	abstract class NativeObject
	{
		public static NativeObject Create (string className)
		{
			switch (className) {
			case "SSHelperClient":
				return new HelperToolClient ();
			case "FastDirectory":
				return new FastDirectory ();
			case "LoginItems":
				return new LoginItems ();
			case "duplicateFile":
				return new DuplicateFile ();
			default:
				// A class not listed here answers every no-argument message with nil and stores
				// every one-argument set message, where the runtime would raise unrecognized
				// selector for a message the class does not implement.
				return new PropertyBag (new Dictionary<string, object> ());
			}
		}

		public object Send (NSObject self, string selector, object [] args)
		{
			// Any selector starting with init returns self at once, without running an initializer
			// or reading its arguments, where the runtime would run the class's own init method.
			if (selector.StartsWith ("init", StringComparison.Ordinal))
				return self;
			return Receive (selector, args);
		}

		protected abstract object Receive (string selector, object [] args);

		/// <summary>
		/// The runtime raises an Objective-C NSInvalidArgumentException for an unrecognized
		/// selector; here a managed InvalidOperationException is thrown instead.
		/// </summary>
		protected static Exception Unrecognized (string selector) => new InvalidOperationException ("unrecognized selector sent to instance: " + selector);
	}

	// The native side of a plain data class (ScanFileResult, QuarantineItem, AVScanProgressArgs,
	// duplicateFileItem): "x" reads and "setX:" writes the property x.
	sealed class PropertyBag : NativeObject
	{
		readonly Dictionary<string, object> values;

		public PropertyBag (Dictionary<string, object> values)
		{
			this.values = new Dictionary<string, object> (values, StringComparer.OrdinalIgnoreCase);
		}

		public object Get (string property) => values.TryGetValue (property, out var v) ? v : null;

		protected override object Receive (string selector, object [] args)
		{
			if (args.Length == 0)
				return Get (selector);
			if (selector.StartsWith ("set", StringComparison.Ordinal) && args.Length == 1) {
				values [selector.Substring (3).TrimEnd (':')] = args [0] is IntPtr h ? Messaging.String (h) : args [0];
				return null;
			}
			throw Unrecognized (selector);
		}
	}
}
