/*
 * The contract a scan results list binds to: its list helper and columns, the button and progress
 * titles for each state, a progress value, and paywall hooks. As INotifyPropertyChanged, it lets
 * views track the settable values.
 */
using System;
using System.ComponentModel;
using AppKit;
using Util;
using GetText;
using CyleRia;
using ViewController;

namespace Model.Boost
{
    public interface IResultListProvider : INotifyPropertyChanged
	{
		IListHelper ListHelper { get; }
		string ProgressTitle { get; set; }
		float ActionProgress { get; set; }
		string ButtonTitleDefault { get; }
		string ButtonTitleRunning { get; }
		string ButtonTitleEmpty { get; }

		string ProgressTitleEmpty { get; }
		string ProgressTitleRunning { get; }
		string ProgressTitleIdle { get; }

		string ProgressTitleComplete(long processed);
		ColumnDef[] LoadColumns();

		//paywall stuff
		event EventHandler ShowPaywallView;
		PaywallViewModel PaywallVM { get; }
		void ShowPaywall();
		void OnHidePaywall();
	}
}
