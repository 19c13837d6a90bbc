// Stands in for the maker's Utilizr library: the VPN connection handed to AppState (this program has none; no member is called).
namespace Utilizr.VPN
{
	public interface IVPNController
	{
	}
}
