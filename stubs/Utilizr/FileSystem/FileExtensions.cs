// Stands in for the maker's Utilizr library: file extensions (without the dot) of common kinds of files.
namespace Utilizr.FileSystem
{
	public static class FileExtensions
	{
		public static readonly string[] Documents = { "doc", "docx", "xls", "xlsx", "ppt", "pptx", "pdf", "txt", "rtf", "odt", "ods", "odp", "pages", "numbers", "key", "csv" };
		public static readonly string[] Music = { "mp3", "m4a", "aac", "wav", "aiff", "aif", "flac", "ogg", "wma", "alac" };
		public static readonly string[] Photos = { "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "heic", "raw", "cr2", "nef", "psd", "svg" };
		public static readonly string[] Videos = { "mp4", "m4v", "mov", "avi", "mkv", "wmv", "flv", "mpg", "mpeg", "3gp", "webm" };
	}
}
