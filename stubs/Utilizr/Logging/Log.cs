// Stands in for the maker's Utilizr library: the program's log, to the file given to BasicConfigure (the console before that) in its format of named fields.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Utilizr.Logging
{
	public enum LoggingLevel
	{
		Debug,
		Info,
		Error,
	}

	public static class Log
	{
		static readonly object LOCK = new object();
		static readonly string[] FIELDS = { "Asctime", "Category", "LevelName", "Message", "InterestingObjects" };
		static string _path;
		static string _format = "{0} : {1} : {2} : {3} : {4}";

		// format names fields as {Asctime}, {Category,10}, {LevelName}, {Message}, {InterestingObjects}.
		public static void BasicConfigure(string path, string format)
		{
			lock (LOCK) {
				_path = path;
				_format = Regex.Replace(format, @"\{(\w+)", m => "{" + Array.IndexOf(FIELDS, m.Groups[1].Value));
			}
		}

		static void Write(LoggingLevel level, string category, string message, object interesting = null)
		{
			string line = string.Format(_format, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff"), category, level.ToString().ToUpperInvariant(), message, interesting);
			lock (LOCK) {
				if (_path == null) {
					Console.WriteLine(line);
					return;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				using (var stream = new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
				using (var writer = new StreamWriter(stream))
					writer.WriteLine(line);
			}
		}

		static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		public static void Debug(string category, string format, params object[] args)
		{
			Write(LoggingLevel.Debug, category, Format(format, args));
		}

		public static void Info(string message)
		{
			Write(LoggingLevel.Info, string.Empty, message);
		}

		public static void Info(string category, string format, params object[] args)
		{
			Write(LoggingLevel.Info, category, Format(format, args));
		}

		public static void Error(string message)
		{
			Write(LoggingLevel.Error, string.Empty, message);
		}

		public static void Error(string category, string format, params object[] args)
		{
			Write(LoggingLevel.Error, category, Format(format, args));
		}

		public static void Exception(Exception ex)
		{
			Write(LoggingLevel.Error, string.Empty, ex.Message, ex);
		}

		public static void Exception(Exception ex, string category)
		{
			Write(LoggingLevel.Error, category, ex.Message, ex);
		}

		public static void Exception(string category, Exception ex, string message = null)
		{
			Write(LoggingLevel.Error, category, message ?? ex.Message, ex);
		}

		public static void Exception(LoggingLevel level, Exception ex, string message)
		{
			Write(level, string.Empty, message, ex);
		}
	}

	// The name of the program's second log file; the program only sets it.
	public static class LogC
	{
		public static string FileName { get; set; }
	}
}
