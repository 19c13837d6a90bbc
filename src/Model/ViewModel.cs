/*
 * Base for view models: an NSObject carrying a PropertyChanged event, a rate limiter for UI work
 * and a log category cached from the runtime type name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Foundation;
using Utilizr;
using Utilizr.Async;
using Debug = System.Diagnostics.Debug;

namespace Model
{
	public class ViewModel : NSObject
	{
		public ViewModel()
		{

		}

		public event PropertyChangedEventHandler PropertyChanged;
		public RateLimiter UiRateLimiter = new RateLimiter(50);
		
		/// <summary>
		/// With drop, the action goes through UiRateLimiter.ExecuteActionDrop before reaching the
		/// main thread; without it, it runs on the main thread directly.
		/// </summary>
		public void InvokeUIRateLimited(System.Action action, bool drop = true)
		{
			if (drop)
				UiRateLimiter.ExecuteActionDrop(new Utilizr.Async.Action(() => InvokeOnMainThread(action)));
			else
				InvokeOnMainThread(action);
		}

		protected string LogCat {
			get
			{
				if (string.IsNullOrEmpty(_logCat))
					return _logCat = this.GetType().Name;

				return _logCat;
			}
		}
		
		/// <summary>
		/// Raises each name on the main thread; a single-name call binds to the overload below
		/// instead and raises synchronously on the caller's thread.
		/// </summary>
		public virtual void OnPropertyChanged(params string[] propertyNames)
		{
			InvokeOnMainThread(() =>
			{
				foreach (var propertyName in propertyNames)
				{
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			});
		}

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var handlers = PropertyChanged;
			if (handlers != null)
				handlers(this, new PropertyChangedEventArgs(propertyName));
		}
		
		private string _logCat;
	}
}
