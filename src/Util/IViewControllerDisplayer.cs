/*
 * A view that a parent can show, exposing its view along with two layout-preparation calls.
 */
using AppKit;

namespace Util
{
	public interface IViewControllerDisplayer
	{
		void PrepareLayout();
		void PrepareToRemoveLayout();
		NSView View { get; }
	}
}
