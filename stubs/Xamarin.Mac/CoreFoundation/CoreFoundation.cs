// Stand-in for the macOS CoreFoundation framework (Xamarin.Mac binding): plain CFString values (the handle
// points at the UTF-8 text, for the native stand-in) and a dispatch queue on ObjCRuntime.MainLoop (main queue) or the thread pool.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ObjCRuntime;

namespace CoreFoundation
{
	public class CFString : IDisposable
	{
		public CFString (string str)
		{
			// Dispose is empty in this stub and never frees the UTF-8 buffer behind Handle,
			// whereas the Xamarin.Mac CFString releases its native string when disposed.
			Value = str;
			Handle = Marshal.StringToCoTaskMemUTF8 (str);
		}

		public string Value { get; }
		public IntPtr Handle { get; }

		public override string ToString () => Value;

		public void Dispose ()
		{
		}
	}

	public struct DispatchTime
	{
		public static readonly DispatchTime Now = new DispatchTime (0);

		public DispatchTime (ulong nanoseconds)
		{
			Nanoseconds = nanoseconds;
		}

		public DispatchTime (DispatchTime when, TimeSpan delta)
		{
			Nanoseconds = when.Nanoseconds + (ulong) (delta.Ticks * 100);
		}

		public ulong Nanoseconds { get; }
	}

	public class DispatchQueue
	{
		readonly bool main;

		DispatchQueue (string label, bool main)
		{
			Label = label;
			this.main = main;
		}

		public string Label { get; }

		public static DispatchQueue MainQueue { get; } = new DispatchQueue ("com.apple.main-thread", true);

		public static DispatchQueue DefaultGlobalQueue { get; } = new DispatchQueue ("com.apple.root.default-qos", false);

		public static DispatchQueue CurrentQueue => MainLoop.IsMainThread ? MainQueue : DefaultGlobalQueue;

		public void DispatchAsync (Action action)
		{
			if (main && MainLoop.IsRunning)
				MainLoop.Post (action);
			else
				ThreadPool.QueueUserWorkItem (_ => action ());
		}

		public void DispatchAfter (DispatchTime when, Action action)
		{
			Timer timer = null;
			timer = new Timer (_ => {
				timer.Dispose ();
				DispatchAsync (action);
			});
			timer.Change (TimeSpan.FromTicks ((long) (when.Nanoseconds / 100)), Timeout.InfiniteTimeSpan);
		}
	}
}
