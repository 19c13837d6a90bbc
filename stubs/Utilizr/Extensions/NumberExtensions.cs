// Stands in for the maker's Utilizr library: a count as text with thousands separators ("1,234").
namespace Utilizr.Extensions
{
	public static class NumberExtensions
	{
		public static string ToFancyString(this long value)
		{
			return value.ToString("N0");
		}
	}
}
