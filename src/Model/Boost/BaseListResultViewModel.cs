/*
 * Abstract base for result pages that show a list, a progress title and a progress value, and get
 * their button and progress texts from abstract members. The list helper and both progress values
 * raise a change notification only when set to a different value.
 */
using Foundation;
using System;
using Util;
using Engine.Mac;
using AppKit;

namespace Model.Boost
{
	public abstract class BaseListResultViewModel : BaseContentPageViewModel, IResultListProvider
	{
		IListHelper listHelper;
		public ColumnDef[] Columns;

		protected BaseListResultViewModel ()
		{
		}

		public abstract string ButtonTitleDefault {get;}
		public abstract string ButtonTitleRunning {get;}
		public abstract string ButtonTitleEmpty {get;}

		public abstract string ProgressTitleEmpty { get; }
		public abstract string ProgressTitleRunning { get; }
		public abstract string ProgressTitleIdle { get; }
		public abstract string ProgressTitleComplete(long processed);

		public abstract ColumnDef[] LoadColumns ();

		public IListHelper ListHelper {
			get { 
				return listHelper;
			}
			set { 
				if (listHelper == value) {
					return;
				}
				listHelper = value;
				OnPropertyChanged ("ListHelper");
			}
		}

		public override bool BusyShouldBlock {
			get {
				return true;
			}
		}

		string progressTitle;
		public string ProgressTitle {
			get { 
				return progressTitle; 
			}
			set {
				if (progressTitle == value) {
					return;
				}
				progressTitle = value;
				OnPropertyChanged ("ProgressTitle");
			}
		}

		float actionProgress;
		public float ActionProgress {
			get { 
				return actionProgress;
			}
			set { 
				// float.Equals treats NaN as equal to NaN, so setting NaN twice raises only one
				// notification, which a == comparison would not do.
				if (actionProgress.Equals (value)) {
					return;
				}
                    
				actionProgress = value;
				OnPropertyChanged ("ActionProgress");
			}
		}
	}
}
