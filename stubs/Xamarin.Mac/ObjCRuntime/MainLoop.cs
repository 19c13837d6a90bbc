// Stand-in for the macOS main run loop (not a Xamarin.Mac type): the stand-in's own main-thread loop.
// Run() makes the calling thread the main thread and runs posted actions until Stop().
using System;
using System.Collections.Generic;
using System.Threading;

namespace ObjCRuntime
{
	public static class MainLoop
	{
		sealed class Item
		{
			public Action Action;
			public int Claimed;
			public Exception Error;
			public ManualResetEventSlim Done;
		}

		static readonly object gate = new object ();
		static readonly Queue<Item> queue = new Queue<Item> ();
		static Thread mainThread;
		static volatile bool running;
		static volatile bool stopRequested;

		public static bool IsRunning => running;

		public static bool IsMainThread => Thread.CurrentThread == mainThread;

		public static void Run ()
		{
			lock (gate) {
				mainThread = Thread.CurrentThread;
				running = true;
				stopRequested = false;
			}
			try {
				while (true) {
					Item item;
					lock (gate) {
						while (queue.Count == 0 && !stopRequested)
							Monitor.Wait (gate);
						if (stopRequested)
							break;
						item = queue.Dequeue ();
					}
					Execute (item);
				}
			} finally {
				lock (gate) {
					running = false;
					mainThread = null;
				}
			}
		}

		public static void Stop ()
		{
			lock (gate) {
				stopRequested = true;
				Monitor.PulseAll (gate);
			}
		}

		public static void Post (Action action)
		{
			lock (gate) {
				queue.Enqueue (new Item { Action = action });
				Monitor.PulseAll (gate);
			}
		}

		public static void Send (Action action)
		{
			if (!running || IsMainThread) {
				action ();
				return;
			}
			var item = new Item { Action = action, Done = new ManualResetEventSlim () };
			lock (gate) {
				queue.Enqueue (item);
				Monitor.PulseAll (gate);
			}
			while (!item.Done.Wait (50)) {
				if (!running && Interlocked.Exchange (ref item.Claimed, 1) == 0) {
					action ();
					return;
				}
			}
			if (item.Error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (item.Error).Throw ();
		}

		static void Execute (Item item)
		{
			if (Interlocked.Exchange (ref item.Claimed, 1) != 0)
				return;
			if (item.Done == null) {
				item.Action ();
				return;
			}
			try {
				item.Action ();
			} catch (Exception e) {
				item.Error = e;
			} finally {
				item.Done.Set ();
			}
		}
	}
}
