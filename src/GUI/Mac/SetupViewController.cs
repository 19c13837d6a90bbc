/*
 * Runs the post-registration setup screen. AwakeFromNib greets the user by name and resets the
 * progress bar. InstallSDK starts the SDK download and reports progress through UpdateProgress.
 * WaitForSDKInstall waits for that download to finish, then fills the bar and raises
 * SetupCompleted on the main thread. InstallSDK must be called first, because it creates the event
 * that WaitForSDKInstall waits on.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Engine.Mac;
using Utilizr.Async;
using SharedDesktop;
using Utilizr;
using System.Threading;
using View;


namespace GUI.Mac
{
	[Register ("SetupViewController")]
	public class SetupViewController : NSViewController
	{
		/// <summary>
		/// Created unsignalled by InstallSDK and set by the download's completion callback; once
		/// set, it stays set.
		/// </summary>
		private ManualResetEvent _sdkDownloadComplete;

		public SetupViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public SetupViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public SetupViewController () : base ("SetupView", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		//strongly typed view accessor
		public new SetupView View {
			get {
				return (SetupView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialise ();
		}

		public event EventHandler SetupCompleted;

		void Initialise ()
		{
			// The greeting uses the name from the loaded user details.
			titleLine1.StringValue = GetText.L._ ("Congratulations {0}!", Loadable<CyleRia.User.Details>.Instance.Name);
			titleLine2.StringValue = GetText.L._ ("Your Free License Has Been Activated");
			progressTitle.StringValue = GetText.L._ ("Please wait a few minutes while we complete your {0} setup", Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandDisplayName);
			progressBar.Progress = 0;
			progressText.StringValue = GetText.L._ ("Please wait...");
		}

		/// <summary>
		/// Updates the progress.
		/// </summary>
		/// <param name="complete">Complete.</param>
		/// <param name="total">Total.</param>
		/// <param name="status">Status.</param>
		private void UpdateProgress (long complete, long total, string status)
		{
			if (progressBar != null && (progressText != null)) {
				InvokeOnMainThread (() => {
					SetUpdateProgress (complete, total, status);
				});
				// The first and last reports hold the calling thread for 300 ms.
				if (complete == 0 || complete == total) {
					Sleeper.Sleep (300);
				}
			}
		}

		private void SetUpdateProgress (long complete, long total, string status)
		{
			// For example, 3 of 4 gives 0.75; a total of 0 with 0 complete gives NaN, which is
			// shown as 0.
			float percentage = (float)complete / (float)total;
			progressBar.Progress = float.IsNaN (percentage) ? 0 : percentage;
			progressText.StringValue = status;
		}

		public void InstallSDK ()
		{
			// Each call replaces the event; a wait already in progress stays on the previous
			// instance.
			_sdkDownloadComplete = new ManualResetEvent (false);
			AviraSDK.BeginDownloadSDK (UpdateProgress, ar => {
				_sdkDownloadComplete.Set ();
			});
		}

		public void WaitForSDKInstall ()
		{
			// The blocking WaitOne runs inside AsyncHelper.BeginExecute rather than in the caller.
			// The completion callback then moves to the main thread to update the UI.
			AsyncHelper.BeginExecute (() => {
				_sdkDownloadComplete.WaitOne ();
			}, ar => {
				InvokeOnMainThread (() => {
					// Passing 100 of 100 gives a full bar.
					SetUpdateProgress (100, 100, GetText.L._ ("Setup Complete"));
					SetupCompleted?.Invoke (this, new EventArgs ());
				});

			}, true, null);
		}

		[Outlet]
		ProgressBarView progressBar { get; set; }

		[Outlet]
		NSTextField progressText { get; set; }

		[Outlet]
		NSTextField progressTitle { get; set; }

		[Outlet]
		NSTextField titleLine1 { get; set; }

		[Outlet]
		NSTextField titleLine2 { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (progressBar != null) {
				progressBar.Dispose ();
				progressBar = null;
			}

			if (progressText != null) {
				progressText.Dispose ();
				progressText = null;
			}

			if (progressTitle != null) {
				progressTitle.Dispose ();
				progressTitle = null;
			}

			if (titleLine1 != null) {
				titleLine1.Dispose ();
				titleLine1 = null;
			}

			if (titleLine2 != null) {
				titleLine2.Dispose ();
				titleLine2 = null;
			}
		}
	}
}
