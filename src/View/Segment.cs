/*
 * Observable model for one part of a segmented progress bar, holding a title, a relative weight, a
 * progress value and a color. Each setter raises PropertyChanged with the property's name only
 * when the stored value changes. SegmentedProgressBar listens for these events to update the bar
 * it pairs with this segment.
 */
using System;

using Foundation;
using AppKit;
using System.ComponentModel;
using System.Diagnostics;

namespace View
{
	[Register ("Segment")]
	public class Segment : NSObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Title stays null with this constructor; Progress starts at 0.
        /// </summary>
        public Segment(float weight) {
            Weight = weight;
        }

        public Segment(string title, float weight) {
            Title = title;
            Weight = weight;
        }

	    public event PropertyChangedEventHandler PropertyChanged;


	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    string _title;
	    public string Title
	    {
	        get { return _title; }
	        set
	        {
	            // Ordinal comparison treats two nulls as equal, so setting null over null raises
	            // no event.
	            if (String.Equals(_title, value, StringComparison.Ordinal)) return;
	            _title = value;
	            OnPropertyChanged("Title");
	        }
	    }


	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    float _weight;
	    public float Weight
	    {
	        get { return _weight; }
	        set
	        {
	            // object.Equals boxes both floats and compares them with float.Equals, which
	            // treats NaN as equal to NaN, so repeating NaN raises no second event.
	            if (object.Equals(_weight, value)) return;
	            _weight = value;
	            OnPropertyChanged("Weight");
	        }
	    }

	  
	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    float _progress;
	    public float Progress
	    {
	        get { return _progress; }
	        set
	        {
	            if (object.Equals(_progress, value)) return;
	            _progress = value;
	            OnPropertyChanged("Progress");
	        }
	    }
	 

	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    NSColor _color = Util.ColorHelper.BLUE_COLOR;
	    public NSColor Color
	    {
	        get { return _color; }
	        set
	        {
	            if (_color == value) return;
	            _color = value;
	            OnPropertyChanged("Color");
	        }
	    }

	    public virtual void OnPropertyChanged(string propertyName)
	    {
	        // The handler is copied to a local first so the null check and the call see the same
	        // delegate.
	        PropertyChangedEventHandler handler = PropertyChanged;
	        if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
	    }

	}
}
