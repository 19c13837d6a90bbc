/*
 * Bindable description of one page button: title, colours for the enabled and disabled states, a
 * disclosure flag, the click action and a disabled flag, each raising PropertyChanged only when
 * the value actually changes. ActionButton reads these to draw itself and calls Clicked when
 * pressed.
 */
using System;
using Style;
using Utilizr;
using Util;

namespace Model
{
	public class ContentButtonViewModel : ViewModel
	{

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _title;

		public string Title
		{
			get { return _title; }
			set
			{
				if (string.Equals(_title, value, StringComparison.Ordinal))
					return;

				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Style.Color _backgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR);

		public Style.Color BackgroundColor
		{
			get { return _backgroundColor; }
			set
			{
				if (_backgroundColor == value)
					return;

				_backgroundColor = value;
				OnPropertyChanged(nameof(BackgroundColor));
			}
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Style.Color _disabledColor = Style.Color.FromNSColor(ColorHelper.DISABLED_CONTROL_COLOR);

		public Style.Color DisabledColor
		{
			get { return _disabledColor; }
			set
			{
				if (_disabledColor == value)
					return;

				_disabledColor = value;
				OnPropertyChanged(nameof(DisabledColor));
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _showDisclosure;

		public bool ShowDisclosure
		{
			get { return _showDisclosure; }
			set
			{
				if (_showDisclosure.Equals(value))
					return;

				_showDisclosure = value;
				OnPropertyChanged(nameof(ShowDisclosure));
			}
		}
		
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Action _clicked;
	
		public Action Clicked
		{
			get { return _clicked; }
			set
			{
				// Delegate equality: assigning a delegate with the same target and method counts
				// as no change and raises nothing.
				if (_clicked == value)
					return;
	
				_clicked = value;
				OnPropertyChanged(nameof(Clicked));
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _disabled;

		/// <summary>
		/// Clicked stays assigned while disabled; ActionButton checks this flag before invoking it.
		/// </summary>
		public bool Disabled
		{
			get { return _disabled; }
			set
			{
				if (_disabled.Equals(value))
					return;

				_disabled = value;
				OnPropertyChanged(nameof(Disabled));
			}
		}
	}
}
