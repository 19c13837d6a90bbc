// Stands in for the maker's Utilizr library: runs a program and waits for it.
using System.Diagnostics;

namespace Utilizr
{
	public static class Shell
	{
		public static int Exec(string fileName, params string[] args)
		{
			// The program and its arguments form one command line as typed at a shell, so a caller
			// quotes an argument that holds spaces; /bin/sh splits it into words.
			var info = new ProcessStartInfo("/bin/sh", new[] { "-c", fileName + " " + string.Join(" ", args) }) { UseShellExecute = false };
			using (var process = Process.Start(info)) {
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
