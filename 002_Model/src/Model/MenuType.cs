namespace Model
{
	/// <summary>
	/// Top-level menu sections of the app.
	/// </summary>
	public enum MenuType
	{
		Dashboard,
		Antivirus,
		SystemBoost,
		DiskCleaner,
		WebSecurity
	}
}
