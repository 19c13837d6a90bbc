// Stands in for the maker's Utilizr library: the program's name and folders (data under $HOME/Library/Application Support/<AppName>).
using System;
using System.IO;
using System.Reflection;
using Ionic.Zip;

namespace Utilizr.Info
{
	public static class AppInfo
	{
		static string _appName;

		public static string AppName {
			get { return _appName ?? Assembly.GetEntryAssembly()?.GetName().Name; }
			set { _appName = value; }
		}

		public static string AppDirectory {
			get { return AppContext.BaseDirectory; }
		}

		public static string DataDirectory {
			get {
				string home = Environment.GetEnvironmentVariable("HOME");
				return Directory.CreateDirectory(Path.Combine(home, "Library", "Application Support", AppName)).FullName;
			}
		}

		public static string LogDirectory {
			get { return Directory.CreateDirectory(Path.Combine(DataDirectory, "Logs")).FullName; }
		}

		public static string LibsDirectory {
			get { return Directory.CreateDirectory(Path.Combine(DataDirectory, "Libs")).FullName; }
		}

		// Writes every file of LogDirectory into the zip file destinationPath; files still open for
		// logging are read shared.
		public static void ZipLogs(string destinationPath)
		{
			using (var zip = new ZipFile()) {
				foreach (var file in Directory.GetFiles(LogDirectory, "*", SearchOption.AllDirectories)) {
					byte[] data;
					using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
						data = new byte[stream.Length];
						stream.ReadExactly(data);
					}
					zip.AddEntry(Path.GetRelativePath(LogDirectory, file), data);
				}
				zip.Save(destinationPath);
			}
		}
	}
}
