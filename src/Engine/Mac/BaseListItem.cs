using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Foundation;
using AppKit;

using Utilizr;
using System.Diagnostics.Contracts;
using System.Diagnostics;

namespace Engine.Mac
{
	/// <summary>
	/// List entry base that raises PropertyChanged only when Highlighted or Checked actually
	/// changes value.
	/// </summary>
	public class BaseListItem: NSObject
    {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool highlighted;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BaseListItem"/> is highlighted.
		/// </summary>
		/// <value><c>true</c> if highlighted; otherwise, <c>false</c>.</value>
		public bool Highlighted
		{
			get { return highlighted; }
			set
			{
				// Assigning the current value returns early, so it raises no event.
				if (Object.Equals(highlighted, value))
				{ return; }

				highlighted = value;
				OnPropertyChanged("Highlighted");
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _Checked;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseListItem"/> is checked.
        /// </summary>
        /// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
        public virtual bool Checked
		{
			get { return _Checked; }
			set
			{
				// As with Highlighted, assigning the same value raises no Checked event.
				if (Object.Equals(_Checked, value))
				{ return; }

				_Checked = value;
				OnPropertyChanged("Checked");
			}
		}
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one event per name, in the order given. An empty array raises none.
        /// </summary>
        public virtual void OnPropertyChanged(params string[] propertyNames)
		{
			foreach (var name in propertyNames)
			{
				// The event is re-read on each pass, so a handler removed mid-loop gets no later
				// names.
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
			}
		}
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so one removed between the check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}
}
