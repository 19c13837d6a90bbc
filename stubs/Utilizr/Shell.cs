// Stands in for the maker's Utilizr library: runs a program and waits for it.
using System.Diagnostics;

namespace Utilizr
{
	public static class Shell
	{
		public static int Exec(string fileName, params string[] args)
		{
			// The arguments form one command line, so a caller quotes an argument that holds spaces.
			var info = new ProcessStartInfo(fileName, string.Join(" ", args)) { UseShellExecute = false };
			using (var process = Process.Start(info)) {
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
