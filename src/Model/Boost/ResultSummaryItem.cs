/*
 * Row model for the severity summary table. Each setter ignores unchanged values and raises change
 * notifications, and changes to ResultValue or Weighting also notify WeightedSeverity, which is
 * computed from those two rather than stored.
 */
using System;
using Engine.Mac;
using Util;

namespace Model.Boost
{
	public class ResultSummaryItem : BaseListItem
	{
		string _title;
		public string Title {
			get {
				return _title;
			}
			set {
				if(string.Equals(_title, value))
					return;
				
				_title = value;
				OnPropertyChanged();
			}
		}

		AttributedString _result;
		public AttributedString Result {
			get {
				return _result;
			}
			set {
				if(_result == value)
					return;
				
				_result = value;
				OnPropertyChanged();
			}
		}

		long _resultValue;
		public long ResultValue {
			get {
				return _resultValue;
			}
			set {
				if(Equals(_resultValue, value))
					return;
				
				_resultValue = value;
				OnPropertyChanged(nameof(WeightedSeverity));
				OnPropertyChanged();
			}
		}

		double _severity;
		/// <summary>
		/// Read by the table as the bar percent (narrowed to float) and used as the main sort key
		/// by SeverityTableViewModel.
		/// </summary>
		public double Severity {
			get {
				return _severity;
			}
			set {
				if(Equals(_severity, value))
					return;
				
				_severity = value;
				OnPropertyChanged();
			}
		}

		string _actionTitle;
		public string ActionTitle {
			get {
				return _actionTitle;
			}
			set {
				if(string.Equals(_actionTitle, value))
					return;
				
				_actionTitle = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Run by the table's action button for this row; when it is null the button click does
		/// nothing.
		/// </summary>
		Action _click;
		public Action Click {
			get {
				return _click;
			}
			set {
				if(_click == value)
					return;
				
				_click = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The default weight scales raw counts down: a ResultValue of 50000 gives a
		/// WeightedSeverity of 0.5.
		/// </summary>
		double _weighting = .00001;
		public double Weighting {
			get {
				return _weighting;
			}
			set {
				if(Equals(_weighting, value))
					return;
				
				_weighting = value;
				OnPropertyChanged(nameof(WeightedSeverity));
				OnPropertyChanged();
			}
		}

		public double WeightedSeverity {
			get {
				return Weighting * ResultValue;
			}
		}
	}
}
