// Stands in for the maker's Utilizr library: progress (0 to 1) estimated from time spent against the segments' expected time, below 1 until Finished(true).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Utilizr.Util
{
	public class ProgressEstimatorSegment
	{
		public ProgressEstimatorSegment(long expectedMs)
		{
			ExpectedMs = expectedMs;
		}

		public long ExpectedMs { get; }
	}

	public class ProgressEstimator
	{
		const double MAX_ESTIMATE = 0.99;
		readonly object _lock = new object();
		readonly List<ProgressEstimatorSegment> _segments = new List<ProgressEstimatorSegment>();
		readonly Stopwatch _watch = new Stopwatch();
		Timer _timer;
		double _percent;

		public event EventHandler PercentChanged;

		public double Percent {
			get { lock (_lock) return _percent; }
		}

		public void ClearSegments()
		{
			lock (_lock) {
				StopTimer();
				_segments.Clear();
				_percent = 0;
			}
		}

		public void AddSegments(params ProgressEstimatorSegment[] segments)
		{
			lock (_lock)
				_segments.AddRange(segments);
		}

		public void Start()
		{
			lock (_lock) {
				StopTimer();
				_watch.Restart();
				_timer = new Timer(Tick, null, 0, 100);
			}
		}

		// complete: the work is done, so progress goes to 1; otherwise it stays where it is.
		public void Finished(bool complete)
		{
			lock (_lock) {
				StopTimer();
				if (complete)
					_percent = 1;
			}
			PercentChanged?.Invoke(this, EventArgs.Empty);
		}

		void Tick(object state)
		{
			lock (_lock) {
				if (_timer == null)
					return;
				long total = _segments.Sum(s => s.ExpectedMs);
				double percent = total <= 0 ? 0 : Math.Min(MAX_ESTIMATE, _watch.ElapsedMilliseconds / (double)total);
				if (percent == _percent)
					return;
				_percent = percent;
			}
			PercentChanged?.Invoke(this, EventArgs.Empty);
		}

		void StopTimer()
		{
			_timer?.Dispose();
			_timer = null;
			_watch.Stop();
		}
	}
}
