using Foundation;

namespace GUI.Mac
{
	partial class AppDelegate
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
