// Stands in for the maker's Utilizr library: lets an action run at most once per interval.
using System;
using System.Threading;

namespace Utilizr.Async
{
	public class RateLimiter
	{
		readonly TimeSpan _interval;
		readonly object _lock = new object();
		DateTime _last = DateTime.MinValue;
		Action _pending;
		Timer _timer;

		public RateLimiter(int intervalMs)
		{
			_interval = TimeSpan.FromMilliseconds(intervalMs);
		}

		// Runs now when the interval has passed; otherwise the latest such action runs when it ends.
		public void ExecuteAction(Action action)
		{
			lock (_lock) {
				var wait = _last + _interval - DateTime.UtcNow;
				if (wait > TimeSpan.Zero) {
					if (_pending == null)
						_timer = new Timer(RunPending, null, wait, Timeout.InfiniteTimeSpan);
					_pending = action;
					return;
				}
				_last = DateTime.UtcNow;
			}
			action();
		}

		void RunPending(object state)
		{
			Action action;
			lock (_lock) {
				_timer.Dispose();
				action = _pending;
				_pending = null;
				_last = DateTime.UtcNow;
			}
			action();
		}

		// Drops the action when the interval has not passed.
		public void ExecuteActionDrop(Action action)
		{
			lock (_lock) {
				if (DateTime.UtcNow - _last < _interval)
					return;
				_last = DateTime.UtcNow;
			}
			action();
		}

		// Blocks until the action's turn comes, then runs it.
		public void ExecuteActionWait(Action action)
		{
			DateTime slot;
			lock (_lock) {
				slot = _last + _interval;
				if (slot < DateTime.UtcNow)
					slot = DateTime.UtcNow;
				_last = slot;
			}
			var wait = slot - DateTime.UtcNow;
			if (wait > TimeSpan.Zero)
				Thread.Sleep(wait);
			action();
		}
	}
}
