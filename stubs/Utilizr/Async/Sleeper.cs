// Stands in for the maker's Utilizr library: blocks the calling thread.
using System.Threading;

namespace Utilizr.Async
{
	public static class Sleeper
	{
		public static void Sleep(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
