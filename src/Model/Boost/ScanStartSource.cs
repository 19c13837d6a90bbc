/*
 * Records which control started a scan: the action button, the circular progress, or a sequence.
 */
namespace Model.Boost
{
	public enum ScanStartSource
	{
		ActionButton,
		CircularProgress,
		Sequence,
	}
}
