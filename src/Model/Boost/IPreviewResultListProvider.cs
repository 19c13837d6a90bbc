/*
 * A result list provider that also holds the preview info shown alongside its list.
 */
using SystemToolsMac.StartupItems;
using Util;
using ViewController;

namespace Model.Boost
{
    public interface IPreviewResultListProvider : IResultListProvider
	{
		PreviewInfo Preview { get; set; }
	}
}
