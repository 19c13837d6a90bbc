/*
 * Drives a setup screen that downloads an SDK. AwakeFromNib fills in the branded titles and resets
 * the progress bar. InstallSDK starts the download with UpdateProgress as its progress callback.
 * Each report is handed to the main thread, and the completion callback fills the bar and raises
 * SetupCompleted there.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Engine.Mac;
using Utilizr.Async;
using SharedDesktop;
using Utilizr;
using View;


namespace GUI.Mac
{
	[Register ("InstallSDKViewController")]
	public class InstallSDKViewController : NSViewController
	{
		public InstallSDKViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public InstallSDKViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public InstallSDKViewController () : base ("InstallSDKView", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		//strongly typed view accessor
		public new InstallSDKView View {
			get {
				return (InstallSDKView)base.View;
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
			// Both titles insert the brand display name from the loaded brand config.
			title.StringValue = GetText.L._ ("{0} Setup", Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandDisplayName);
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
			// Reports that arrive before the outlets are connected, or after they are released,
			// are dropped.
			if (progressBar != null && (progressText != null)) {
				InvokeOnMainThread (() => {
					SetUpdateProgress (complete, total, status);
				});
				// On the first report (complete 0) and the last (complete equal to total), the
				// calling thread is held for 300 ms before returning.
				if (complete == 0 || complete == total) {
					Sleeper.Sleep (300);
				}
			}
		}

		private void SetUpdateProgress (long complete, long total, string status)
		{
			// For example, 25 of 100 gives 0.25; 0 of 0 gives NaN, which is shown as 0.
			float percentage = (float)complete / (float)total;
			progressBar.Progress = float.IsNaN (percentage) ? 0 : percentage;
			progressText.StringValue = status;
		}
			
		public void InstallSDK ()
		{
			AviraSDK.BeginDownloadSDK (UpdateProgress, ar => {
				InvokeOnMainThread (() => {
					// Passing 1 of 1 sets the bar to full whatever the last download report was.
					SetUpdateProgress (1, 1, GetText.L._ ("Setup Complete"));
					SetupCompleted?.Invoke(this, new EventArgs());
				});

			});
		}

		[Outlet]
		ProgressBarView progressBar { get; set; }

		[Outlet]
		NSTextField progressText { get; set; }

		[Outlet]
		NSTextField progressTitle { get; set; }

		[Outlet]
		NSTextField title { get; set; }

		/// <summary>
		/// Disposes each connected outlet and clears its reference; outlets that are already null
		/// are skipped.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (progressTitle != null) {
				progressTitle.Dispose ();
				progressTitle = null;
			}

			if (progressBar != null) {
				progressBar.Dispose ();
				progressBar = null;
			}

			if (progressText != null) {
				progressText.Dispose ();
				progressText = null;
			}

			if (title != null) {
				title.Dispose ();
				title = null;
			}
		}
			
	}
}
