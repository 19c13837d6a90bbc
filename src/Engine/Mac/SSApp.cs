using System;
using ixvaZo;
using SharedDesktop;

namespace Engine.Mac
{
	/// <summary>
	/// The program's shared state: the account/API state and the one client of the privileged helper.
	/// Both are created on first use.
	/// </summary>
	public static class SSApp
	{
		public const string VERSION_STRING = "1.0.0";

		static readonly Lazy<AppState> _appState = new Lazy<AppState>(() => new AppState(new UpdateHandler(), new Version(VERSION_STRING), null));
		static readonly Lazy<SSHelperClient> _helperClient = new Lazy<SSHelperClient>(() => new SSHelperClient());

		// This product has no VPN part, so the state gets no VPN controller.
		public static AppState AppState => _appState.Value;

		public static SSHelperClient HelperClient => _helperClient.Value;

		/// <summary>
		/// Called when the program is about to quit: closes the realtime connection and the helper
		/// connection.
		/// </summary>
		public static void PrepareToDestroy()
		{
			if (_appState.IsValueCreated)
				AppState.RTMClient.StopConnection();
			if (_helperClient.IsValueCreated)
				HelperClient.InvalidateHelperToolConnection();
		}
	}
}
