// Stands in for the GetText translation library: no catalogs ship, so the text is the source text, formatted.
namespace GetText
{
	public static class L
	{
		public static string _(string text, params object[] args)
		{
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		public static string _p(string singular, string plural, long n, params object[] args)
		{
			return _(n == 1 ? singular : plural, args);
		}
	}
}
