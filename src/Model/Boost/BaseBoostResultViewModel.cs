/*
 * Holds the shared state of a boost results page: list helper, column definitions, preview,
 * progress title and action progress. Each property setter stores the new value and raises a
 * change notification only when the value differs, so bound views are not sent repeated updates
 * for the same value.
 */
using System;

namespace Model.Boost
{
    public abstract class BaseBoostResultViewModel: BaseContentPageViewModel
    {
        public Util.BaseListHelper ListHelper;

        public Util.ColumnDef[] Columns;

        PreviewInfo preview;
        public PreviewInfo Preview
        {
			get => preview;
			set
			{
                if (preview != value)
				{
                    preview = value;
				    OnPropertyChanged ("Preview");
				}
			}
        }
            
        string progressTitle;
        public string ProgressTitle
        {
			get { return progressTitle; }
			set 
			{ 
                // The comparison is ordinal, so a title that differs only in letter case still
                // counts as a change.
                if (!string.Equals (progressTitle, value, StringComparison.Ordinal))
				{
                    progressTitle = value;
				    OnPropertyChanged ("ProgressTitle");
				}
			}
        }

        float actionProgress;
        public float ActionProgress
        {
			get { return actionProgress; }
			set 
			{ 
	            if (!Equals (actionProgress, value))
                {
   					actionProgress = value;
   				    OnPropertyChanged ("ActionProgress");
                }
			}
        }

        protected BaseBoostResultViewModel ()
        {
        }
    }
}
