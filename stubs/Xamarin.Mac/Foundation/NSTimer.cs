// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): timers added to a run loop fire on
// ObjCRuntime.MainLoop while it runs, else on a thread-pool timer thread.
using System;
using System.Threading;
using ObjCRuntime;

namespace Foundation
{
	public enum NSRunLoopMode
	{
		Default,
		Common,
		EventTracking,
		ModalPanel,
		ConnectionReply,
		Other = 1000,
	}

	[Register ("NSTimer", true)]
	public class NSTimer : NSObject
	{
		readonly Action<NSTimer> action;
		readonly object gate = new object ();
		Timer timer;
		int pending;

		NSTimer (TimeSpan interval, bool repeats, Action<NSTimer> action)
		{
			TimeInterval = interval.TotalSeconds;
			Repeats = repeats;
			this.action = action;
			IsValid = true;
		}

		public double TimeInterval { get; }
		public bool Repeats { get; }
		public bool IsValid { get; private set; }

		public static NSTimer CreateRepeatingTimer (TimeSpan interval, Action<NSTimer> block) => new NSTimer (interval, true, block);

		internal void Schedule ()
		{
			lock (gate) {
				if (timer != null || !IsValid)
					return;
				var due = TimeSpan.FromSeconds (Math.Max (TimeInterval, 0.0001));
				timer = new Timer (_ => Tick (), null, due, Repeats ? due : Timeout.InfiniteTimeSpan);
			}
		}

		void Tick ()
		{
			if (!MainLoop.IsRunning) {
				Fire ();
				return;
			}
			if (Interlocked.Exchange (ref pending, 1) == 1)
				return;
			MainLoop.Post (() => {
				Interlocked.Exchange (ref pending, 0);
				Fire ();
			});
		}

		public void Fire ()
		{
			if (!IsValid)
				return;
			if (!Repeats)
				Invalidate ();
			action (this);
		}

		public void Invalidate ()
		{
			lock (gate) {
				IsValid = false;
				timer?.Dispose ();
				timer = null;
			}
		}
	}

	[Register ("NSRunLoop", true)]
	public class NSRunLoop : NSObject
	{
		public static NSRunLoop Main { get; } = new NSRunLoop ();

		public static NSRunLoop Current => Main;

		/// <summary>
		/// The mode is ignored and the timer fires whether or not a loop runs, unlike Foundation,
		/// where a timer fires only while its run loop runs in that mode.
		/// </summary>
		public void AddTimer (NSTimer timer, NSRunLoopMode forMode)
		{
			timer.Schedule ();
		}
	}
}
