// Stands in for the maker's Utilizr library: runs work on its own thread as an IAsyncResult; EndExecute throws the work's exception again.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Utilizr.Logging;

namespace Utilizr.Async
{
	public delegate void Action();

	public static class AsyncHelper
	{
		class AsyncResult : IAsyncResult
		{
			readonly ManualResetEvent _done = new ManualResetEvent(false);
			public Exception Error;

			public AsyncResult(object state)
			{
				AsyncState = state;
			}

			public object AsyncState { get; }
			public WaitHandle AsyncWaitHandle { get { return _done; } }
			public bool CompletedSynchronously { get { return false; } }
			public bool IsCompleted { get { return _done.WaitOne(0); } }

			public void Complete()
			{
				_done.Set();
			}
		}

		// isBackground: whether the thread lets the process end while it runs. useIsolatedExceptions:
		// an exception of the callback is logged instead of ending the process.
		public static IAsyncResult BeginExecute(Action action, AsyncCallback callback = null, bool isBackground = true, object state = null, bool useIsolatedExceptions = false)
		{
			var result = new AsyncResult(state);
			var thread = new Thread(() => {
				try {
					action();
				} catch (Exception ex) {
					result.Error = ex;
				}
				result.Complete();
				if (callback == null)
					return;
				if (!useIsolatedExceptions) {
					callback(result);
					return;
				}
				try {
					callback(result);
				} catch (Exception ex) {
					Log.Exception(ex);
				}
			});
			thread.IsBackground = isBackground;
			thread.Start();
			return result;
		}

		// Also takes a Task (an IAsyncResult too), whose own exception it throws.
		public static void EndExecute(IAsyncResult result)
		{
			if (result is Task task) {
				task.GetAwaiter().GetResult();
				return;
			}
			result.AsyncWaitHandle.WaitOne();
			var error = (result as AsyncResult)?.Error;
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		// Waits for all, then throws the first exception among them.
		public static void WaitComplete(params IAsyncResult[] results)
		{
			foreach (var result in results)
				result.AsyncWaitHandle.WaitOne();
			foreach (var result in results)
				EndExecute(result);
		}
	}
}
