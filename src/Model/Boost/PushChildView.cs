/*
 * Delegate a view model calls to show a child controller together with its page view model.
 */
namespace Model.Boost
{
	public delegate void PushChildView(Util.IViewControllerDisplayer v, BaseContentPageViewModel m);
}
