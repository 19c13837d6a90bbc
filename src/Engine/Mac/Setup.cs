namespace Engine.Mac
{
	public static class Setup
	{
		/// <summary>
		/// Installs the privileged helper tool (or finds it installed) and returns whether it is there.
		/// </summary>
		public static bool InstallSSHelperTool()
		{
			return SSApp.HelperClient.InstallHelperTool();
		}
	}
}
