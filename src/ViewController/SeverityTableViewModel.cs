/*
 * Holds the summary rows in an observable collection that the table controller watches, and
 * returns them sorted for display.
 */
using Model;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Model.Boost;
using System.Linq;

namespace ViewController
{
	public class SeverityTableViewModel : ViewModel
	{
		ObservableCollection<ResultSummaryItem> _data = new ObservableCollection<ResultSummaryItem>();
		public ObservableCollection<ResultSummaryItem> Data
		{
			get {
				return _data;
			}
			private set {
				if(value == _data)
					return;
				
				_data = value;
				OnPropertyChanged();
			}
		}

		public List<ResultSummaryItem> GetSorted()
		{
			// The second sort is stable, so rows are ordered by Severity descending, and rows with
			// equal Severity keep their WeightedSeverity descending order.
			return Data.OrderByDescending(item => item.WeightedSeverity).OrderByDescending(item => item.Severity).ToList();
		}
	}
}
