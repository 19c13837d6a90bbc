// Stands in for the maker's Utilizr library: runs a program and waits for it.
using System.Diagnostics;

namespace Utilizr
{
	public static class Shell
	{
		public static int Exec(string fileName, params string[] args)
		{
			var info = new ProcessStartInfo(fileName) { UseShellExecute = false };
			foreach (var arg in args)
				info.ArgumentList.Add(arg);
			using (var process = Process.Start(info)) {
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
