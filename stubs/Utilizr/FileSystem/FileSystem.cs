// Stands in for the maker's Utilizr library: totals of a folder's contents.
using System.IO;

namespace Utilizr.FileSystem
{
	public static class FileSystem
	{
		// count: entries below path (directories too when countDirectories); size: bytes of all
		// files below it. A file path counts as itself. Entries that cannot be read are skipped.
		public static void CalculateChildren(string path, out long count, out long size, bool countDirectories = true)
		{
			count = 0;
			size = 0;
			if (File.Exists(path)) {
				count = 1;
				size = new FileInfo(path).Length;
				return;
			}
			if (!Directory.Exists(path))
				return;
			var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 };
			foreach (var entry in new DirectoryInfo(path).EnumerateFileSystemInfos("*", options)) {
				if (entry is FileInfo file) {
					count++;
					size += file.Length;
				} else if (countDirectories) {
					count++;
				}
			}
		}
	}
}
