using Utilizr.Logging;

namespace Engine.Mac
{
	public static class NativeLibLoader
	{
		/// <summary>
		/// The native side of the bindings comes with the program here, so there is no library to
		/// load: this only makes sure the bindings' message sending knows the binding assembly.
		/// </summary>
		public static void LoadLibs()
		{
			Log.Info("NativeLibLoader", "native bindings: {0}", Simple.Messaging.this_assembly.GetName().Name);
		}
	}
}
