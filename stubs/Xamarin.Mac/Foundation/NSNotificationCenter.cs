// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
// Posted notifications are delivered synchronously on the posting thread to matching observers.
using System;
using System.Collections.Generic;

namespace Foundation
{
	[Register ("NSNotification", true)]
	public class NSNotification : NSObject
	{
		public NSNotification (string name, NSObject obj, NSDictionary userInfo)
		{
			Name = name;
			Object = obj;
			UserInfo = userInfo;
		}

		public string Name { get; }
		public NSObject Object { get; }
		public NSDictionary UserInfo { get; }

		public static NSNotification FromName (string name, NSObject obj = null, NSDictionary userInfo = null)
		{
			return new NSNotification (name, obj, userInfo);
		}
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs (NSNotification notification)
		{
			Notification = notification;
		}

		public NSNotification Notification { get; }
	}

	[Register ("NSNotificationCenter", true)]
	public class NSNotificationCenter : NSObject
	{
		sealed class Observer : NSObject
		{
			public NSNotificationCenter Center;
			public string Name;
			public NSObject From;
			public Action<NSNotification> Handler;

			protected override void Dispose (bool disposing)
			{
				Center?.RemoveObserver (this);
				base.Dispose (disposing);
			}
		}

		readonly List<Observer> observers = new List<Observer> ();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify, NSObject fromObject)
		{
			var o = new Observer { Center = this, Name = aName, From = fromObject, Handler = notify };
			lock (observers)
				observers.Add (o);
			return o;
		}

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify)
		{
			return AddObserver (aName, notify, null);
		}

		public void RemoveObserver (NSObject observer)
		{
			lock (observers)
				observers.RemoveAll (o => ReferenceEquals (o, observer));
		}

		public void PostNotification (NSNotification notification)
		{
			List<Observer> targets;
			lock (observers)
				targets = observers.FindAll (o => (o.Name == null || o.Name == notification.Name) && (o.From == null || ReferenceEquals (o.From, notification.Object)));
			foreach (var o in targets)
				o.Handler (notification);
		}

		public void PostNotificationName (string aName, NSObject anObject)
		{
			PostNotification (new NSNotification (aName, anObject, null));
		}

		public void PostNotificationName (string aName, NSObject anObject, NSDictionary aUserInfo)
		{
			PostNotification (new NSNotification (aName, anObject, aUserInfo));
		}
	}

	/// <summary>
	/// Observers on this center get only what is posted to this same object in the current process,
	/// unlike the macOS distributed center, which broadcasts notifications to other processes.
	/// </summary>
	[Register ("NSDistributedNotificationCenter", true)]
	public class NSDistributedNotificationCenter : NSNotificationCenter
	{
		public static new NSNotificationCenter DefaultCenter { get; } = new NSDistributedNotificationCenter ();
	}
}
