/*
 * Holds the data for one circular progress entry: three text lines, an icon name, a progress
 * fraction, two ring colours, a click action and two switches. Each setter returns early when the
 * new value equals the stored one; otherwise it stores the value and raises a change notification
 * through the base view-model's OnPropertyChanged. ProgressItemView copies every value when this
 * item is assigned to it, then reacts to each notification by name. So each name string passed
 * here must match the string that view compares against.
 */
using System;
using Foundation;

namespace View
{
	[Register ("CircularProgressItem")]
	public class CircularProgressItem : Model.ViewModel
	{
		public CircularProgressItem ()
		{
		}

		Util.AttributedString _title;
		public Util.AttributedString Title
		{
			get { return _title; }
			set {
				if (_title == value)
					return;

				_title = value;
				OnPropertyChanged ("Title");
			}
		}

		Util.AttributedString _subtitle;
		public Util.AttributedString Subtitle
		{
			get { return _subtitle; }
			set { 
				if (_subtitle == value)
					return;

				_subtitle = value;
				OnPropertyChanged ("Subtitle");
			}
		}

		string _subsubtitle;
		public string SubSubtitle
		{
			get { return _subsubtitle; }
			set { 
				if (_subsubtitle == value)
					return;

				_subsubtitle = value;
				OnPropertyChanged ("SubSubtitle");
			}
		}

		string _iconFile;
		public string IconFile
		{
			get { return _iconFile; }
			set { 
				// Ordinal comparison treats names that differ only in case as different, so such a
				// change still notifies and the view reloads the image.
				if (string.Equals(_iconFile, value, StringComparison.Ordinal))
					return;

				_iconFile = value;
				OnPropertyChanged ("IconFile");
			}
		}

		double _progress;
		/// <summary>
		/// CircularProgressView draws this as a fraction of a full turn, so 0.5 fills half the
		/// ring.
		/// </summary>
		public double Progress
		{
			get { return _progress; }
			set { 
				if (Equals (_progress, value))
					return;

				_progress = value;
				OnPropertyChanged ("Progress");
			}
		}

		bool _isInProgress;
		public bool IsInProgress
		{
			get { return _isInProgress; }
			set { 
				if (Equals (_isInProgress, value))
					return;

				_isInProgress = value;
				OnPropertyChanged ("IsInProgress");
			}
		}

		/// <summary>
		/// Both ring colours have defaults from construction, which the view copies when the item
		/// is first bound.
		/// </summary>
		AppKit.NSColor _emptyColor = Style.Color.ParseHex ("#e1e1e1").ToNSColor ();

		public AppKit.NSColor EmptyColor
		{
			get { return _emptyColor; }
			set { 
				if (_emptyColor == value)
					return;

				_emptyColor = value;
				OnPropertyChanged ("EmptyColor");
			}
		}

		AppKit.NSColor _progressColor = Util.ColorHelper.BLUE_COLOR;

		public AppKit.NSColor ProgressColor
		{
			get { return _progressColor; }
			set { 
				if (_progressColor == value)
					return;

				_progressColor = value;
				OnPropertyChanged ("ProgressColor");
			}
		}

		Action _clicked;
		public Action Clicked
		{
			get { return _clicked; }
			set { 
				if (_clicked == value)
					return;

				_clicked = value;
				OnPropertyChanged ("Clicked");
			}
		}

		bool _disableMouseOver;
		public bool DisableMouseOver
		{
			get { return _disableMouseOver; }
			set { 
				if (Equals (_disableMouseOver, value))
					return;

				_disableMouseOver = value;
				OnPropertyChanged ("DisableMouseOver");
			}
		}

		bool _disableClick;
		public bool DisableClick
		{
			get { return _disableClick; }
			set { 
				if (Equals (_disableClick, value))
					return;

				_disableClick = value;
				OnPropertyChanged ("DisableClick");
			}
		}
	}
}
