// Stand-in for the crash-report service client (Mindscape.Raygun4Net); plain: sends nothing,
// writes each report it would send as JSON under $HOME/Library/Logs/<entry assembly>/raygun.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
	public class RaygunSendingMessageEventArgs : EventArgs
	{
		public RaygunSendingMessageEventArgs (RaygunMessage message)
		{
			Message = message;
		}

		public RaygunMessage Message { get; private set; }
	}

	public class RaygunClient
	{
		public static RaygunClient Current { get; private set; }

		public string ApplicationVersion { get; set; }

		public event EventHandler<RaygunSendingMessageEventArgs> SendingMessage;

		/// <summary>
		/// The API key is ignored.
		/// </summary>
		public static void Attach (string apiKey)
		{
			Current = new RaygunClient ();
			AppDomain.CurrentDomain.UnhandledException += (s, e) => {
				if (e.ExceptionObject is Exception ex)
					Current.Send (ex);
			};
		}

		/// <summary>
		/// Writes the report to a local JSON file instead of posting it, and these event arguments
		/// have no Cancel.
		/// </summary>
		public void Send (Exception exception)
		{
			var message = new RaygunMessage {
				OccurredOn = DateTime.UtcNow,
				Details = new RaygunMessageDetails {
					Version = ApplicationVersion,
					MachineName = Environment.MachineName,
					Error = new RaygunErrorMessage {
						ClassName = exception.GetType ().FullName,
						Message = exception.Message,
						StackTrace = exception.ToString ()
					}
				}
			};
			SendingMessage?.Invoke (this, new RaygunSendingMessageEventArgs (message));

			var name = Assembly.GetEntryAssembly ()?.GetName ().Name ?? "app";
			var dir = Path.Combine (Environment.GetEnvironmentVariable ("HOME") ?? "", "Library/Logs", name, "raygun");
			Directory.CreateDirectory (dir);
			var file = Path.Combine (dir, message.OccurredOn.ToString ("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid ().ToString ("N").Substring (0, 8) + ".json");
			File.WriteAllText (file, JsonSerializer.Serialize (message, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
