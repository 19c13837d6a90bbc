// Stand-in for the macOS Foundation user notifications (Xamarin.Mac binding): plain, keeps delivered
// notifications; a click arrives through the center's Delegate (DidActivateNotification), which raises the event.
using System;
using System.Collections.Generic;

namespace Foundation
{
	public enum NSUserNotificationActivationType : long
	{
		None = 0,
		ContentsClicked = 1,
		ActionButtonClicked = 2,
		Replied = 3,
		AdditionalActionClicked = 4,
	}

	[Register ("NSUserNotificationAction", true)]
	public class NSUserNotificationAction : NSObject
	{
		NSUserNotificationAction (string identifier, string title)
		{
			Identifier = identifier;
			Title = title;
		}

		public string Identifier { get; }
		public string Title { get; }

		public static NSUserNotificationAction GetAction (string identifier, string title) => new NSUserNotificationAction (identifier, title);
	}

	[Register ("NSUserNotification", true)]
	public class NSUserNotification : NSObject
	{
		public string Title { get; set; }
		public string InformativeText { get; set; }
		public string ActionButtonTitle { get; set; }
		public bool HasActionButton { get; set; } = true;
		public string ResponsePlaceholder { get; set; }
		public NSDictionary UserInfo { get; set; }
		public NSUserNotificationAction [] AdditionalActions { get; set; }
		public NSDate DeliveryDate { get; set; }
		public bool Presented { get; internal set; }
		public NSUserNotificationActivationType ActivationType { get; set; }
	}

	public class UNCDidActivateNotificationEventArgs : EventArgs
	{
		public UNCDidActivateNotificationEventArgs (NSUserNotification notification)
		{
			Notification = notification;
		}

		public NSUserNotification Notification { get; }
	}

	public delegate bool UNCShouldPresentNotification (NSUserNotificationCenter center, NSUserNotification notification);

	public class NSUserNotificationCenterDelegate : NSObject
	{
		public virtual void DidActivateNotification (NSUserNotificationCenter center, NSUserNotification notification)
		{
		}

		public virtual bool ShouldPresentNotification (NSUserNotificationCenter center, NSUserNotification notification)
		{
			return false;
		}
	}

	[Register ("NSUserNotificationCenter", true)]
	public class NSUserNotificationCenter : NSObject
	{
		sealed class EventDelegate : NSUserNotificationCenterDelegate
		{
			public EventHandler<UNCDidActivateNotificationEventArgs> Activated;
			public UNCShouldPresentNotification ShouldPresent;

			public override void DidActivateNotification (NSUserNotificationCenter center, NSUserNotification notification)
			{
				Activated?.Invoke (center, new UNCDidActivateNotificationEventArgs (notification));
			}

			public override bool ShouldPresentNotification (NSUserNotificationCenter center, NSUserNotification notification)
			{
				return ShouldPresent != null && ShouldPresent (center, notification);
			}
		}

		readonly List<NSUserNotification> delivered = new List<NSUserNotification> ();

		public static NSUserNotificationCenter DefaultUserNotificationCenter { get; } = new NSUserNotificationCenter ();

		public NSUserNotificationCenterDelegate Delegate { get; set; }

		EventDelegate Events {
			get {
				if (!(Delegate is EventDelegate d))
					Delegate = d = new EventDelegate ();
				return d;
			}
		}

		public event EventHandler<UNCDidActivateNotificationEventArgs> DidActivateNotification {
			add { Events.Activated += value; }
			remove { Events.Activated -= value; }
		}

		public UNCShouldPresentNotification ShouldPresentNotification {
			get => (Delegate as EventDelegate)?.ShouldPresent;
			set => Events.ShouldPresent = value;
		}

		public NSUserNotification [] DeliveredNotifications {
			get {
				lock (delivered)
					return delivered.ToArray ();
			}
		}

		public void DeliverNotification (NSUserNotification notification)
		{
			notification.DeliveryDate = NSDate.Now;
			// Nothing is shown to the user. Presented is true only when the delegate answers yes,
			// and no click ever arrives on its own. macOS instead displays the notification and
			// asks the delegate only when the app is frontmost.
			notification.Presented = Delegate?.ShouldPresentNotification (this, notification) ?? false;
			lock (delivered)
				delivered.Add (notification);
		}

		public void RemoveDeliveredNotification (NSUserNotification notification)
		{
			lock (delivered)
				delivered.Remove (notification);
		}
	}
}
