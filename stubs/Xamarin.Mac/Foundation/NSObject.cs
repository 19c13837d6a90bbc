// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
// Each NSObject gets a fresh handle registered in ObjCRuntime.Runtime.
using System;
using System.Reflection;
using ObjCRuntime;

namespace Foundation
{
	public struct NSObjectFlag
	{
		public static readonly NSObjectFlag Empty;
	}

	public interface INativeObject
	{
		IntPtr Handle { get; }
	}

	public interface INSCoding
	{
	}

	public interface INSSecureCoding : INSCoding
	{
	}

	[Register ("NSObject", true)]
	public class NSObject : INativeObject, IDisposable, IEquatable<NSObject>
	{
		static readonly IntPtr class_ptr = Class.GetHandle ("NSObject");

		IntPtr handle;

		public NSObject () : this (NSObjectFlag.Empty)
		{
		}

		public NSObject (NSObjectFlag x)
		{
			handle = Runtime.AllocHandle ();
			Runtime.Register (this);
		}

		public NSObject (IntPtr handle)
		{
			this.handle = handle == IntPtr.Zero ? Runtime.AllocHandle () : handle;
			Runtime.Register (this);
		}

		public NSObject (NSCoder coder) : this (NSObjectFlag.Empty)
		{
		}

		public IntPtr Handle {
			get { return handle; }
			set {
				if (value == handle)
					return;
				Runtime.Unregister (handle);
				handle = value;
				if (value != IntPtr.Zero)
					Runtime.Register (this);
			}
		}

		public virtual IntPtr ClassHandle => class_ptr;

		public IntPtr SuperHandle => handle;

		protected internal bool IsDirectBinding { get; set; } = true;

		protected void InitializeHandle (IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception ("Could not initialize an instance of the type '" + GetType () + "': the native '" + initSelector + "' method returned nil.");
			Handle = handle;
		}

		public NSObject DangerousRetain ()
		{
			Runtime.Retain (this);
			return this;
		}

		// Without a running main loop the work runs on the caller's thread, but one piece at a time,
		// as on AppKit's single main thread.
		static readonly object mainThread = new object ();

		public virtual void InvokeOnMainThread (Action action)
		{
			if (MainLoop.IsRunning)
				MainLoop.Send (action);
			else
				lock (mainThread)
					action ();
		}

		/// <summary>
		/// With no MainLoop running, the action runs at once on the caller's thread before this
		/// returns, unlike Xamarin.Mac, where BeginInvokeOnMainThread queues it and returns.
		/// </summary>
		public virtual void BeginInvokeOnMainThread (Action action)
		{
			if (MainLoop.IsRunning)
				MainLoop.Post (action);
			else
				lock (mainThread)
					action ();
		}

		/// <summary>
		/// The method runs on the main thread, unlike Foundation, which runs
		/// performSelector:withObject:afterDelay: on the calling thread's run loop.
		/// </summary>
		public virtual void PerformSelector (Selector sel, NSObject obj, double delay)
		{
			var name = sel.Name;
			MethodInfo target = null;
			foreach (var m in GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				var export = m.GetCustomAttribute<ExportAttribute> ();
				if (export != null && export.Selector == name) {
					target = m;
					break;
				}
			}
			if (target == null)
				return;
			Action call = () => target.Invoke (this, target.GetParameters ().Length == 0 ? null : new object [] { obj });
			if (delay <= 0)
				BeginInvokeOnMainThread (call);
			else
				new System.Threading.Timer (_ => BeginInvokeOnMainThread (call), null, TimeSpan.FromSeconds (delay), System.Threading.Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// These are empty in this stub, so no key-value observer hears of the change, unlike
		/// Foundation, which notifies observers registered for the key.
		/// </summary>
		public virtual void WillChangeValue (string forKey)
		{
		}

		public virtual void DidChangeValue (string forKey)
		{
		}

		public virtual string Description => GetType ().Name;

		public override string ToString ()
		{
			return Description;
		}

		public virtual bool Equals (NSObject obj)
		{
			return ReferenceEquals (this, obj);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (handle != IntPtr.Zero) {
				Runtime.Unregister (handle);
				handle = IntPtr.Zero;
			}
		}
	}
}
