// Stand-in for the macOS Security framework's Authorization (Xamarin.Mac binding): grants nothing; a
// "privileged" tool runs as the current user.
using System;
using System.Diagnostics;

namespace Security
{
	[Flags]
	public enum AuthorizationFlags
	{
		Defaults = 0,
		InteractionAllowed = 1 << 0,
		ExtendRights = 1 << 1,
		PartialRights = 1 << 2,
		DestroyRights = 1 << 3,
		PreAuthorize = 1 << 4,
	}

	public class Authorization : IDisposable
	{
		Authorization (AuthorizationFlags flags)
		{
			Flags = flags;
		}

		public AuthorizationFlags Flags { get; }

		public static Authorization Create (AuthorizationFlags flags)
		{
			return new Authorization (flags);
		}

		/// <summary>
		/// This waits for the tool and returns 0 whatever its exit code, while macOS returns once
		/// the tool has started.
		/// </summary>
		public int ExecuteWithPrivileges (string pathToTool, AuthorizationFlags flags, string [] args)
		{
			var psi = new ProcessStartInfo (pathToTool) { UseShellExecute = false };
			foreach (var a in args)
				psi.ArgumentList.Add (a);
			try {
				using (var p = Process.Start (psi))
					p.WaitForExit ();
				return 0;
			} catch (Exception) {
				return -60031;
			}
		}

		public void Dispose ()
		{
		}
	}
}
