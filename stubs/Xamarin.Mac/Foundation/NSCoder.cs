// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain; nothing is archived.
namespace Foundation
{
	[Register ("NSCoder", true)]
	public class NSCoder : NSObject
	{
	}
}
