/*
 * Runs an update from start to finish on the calling thread: download, unpack, then relaunch. It
 * reports each phase through UpdateStatusChanged with progress 0, 0.5 and 1. BeginUpdate and
 * EndUpdate wrap the same Update call through AsyncHelper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using CyleRia.Api.Requests;
using Ionic.Zip;
using SharedDesktop.SoftwareUpdate;
using Utilizr.Async;
using Utilizr.Info;

namespace Engine.Mac
{
	/// <summary>
	/// Downloads the update archive that the version item names, unpacks it over the program's
	/// folder and starts the program with --relaunch, which restarts it.
	/// </summary>
	public class UpdateHandler : IUpdateHandler
	{
		public event EventHandler<UpdateStatusEventArgs> UpdateStatusChanged;

		public void Update(VersionItem newVersion)
		{
			// A GUID in "N" form is 32 hex digits, so each run gets its own archive name in the
			// temp folder.
			var archive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
			try
			{
				OnUpdateStatusChanged(GetText.L._("Downloading update"), 0);
				// The download is awaited synchronously, so this thread is held until the whole
				// archive is written.
				using (var client = new HttpClient())
				using (var input = client.GetStreamAsync(newVersion.url).GetAwaiter().GetResult())
				using (var output = File.Create(archive))
					input.CopyTo(output);

				OnUpdateStatusChanged(GetText.L._("Installing update"), 0.5);
				using (var zip = ZipFile.Read(archive))
					zip.ExtractAll(AppInfo.AppDirectory, ExtractExistingFileAction.OverwriteSilently);
			}
			finally
			{
				// Runs whether the download or extraction failed or not; File.Delete does not
				// throw for a file that was never created.
				File.Delete(archive);
			}

			// Reached only when both download and extraction succeeded; exceptions from either
			// skip the relaunch.
			OnUpdateStatusChanged(GetText.L._("Restarting"), 1);
			// Run through the dotnet host, the program is its assembly.
			var relaunch = new ProcessStartInfo(Environment.ProcessPath);
			// Under the dotnet host the assembly path must be the first argument, before
			// --relaunch.
			if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet")
				relaunch.ArgumentList.Add(typeof(UpdateHandler).Assembly.Location);
			relaunch.ArgumentList.Add("--relaunch");
			Process.Start(relaunch);
		}

		public IAsyncResult BeginUpdate(VersionItem newVersion, AsyncCallback callback)
		{
			return AsyncHelper.BeginExecute(() => Update(newVersion), callback);
		}

		public void EndUpdate(IAsyncResult result)
		{
			AsyncHelper.EndExecute(result);
		}

		/// <summary>
		/// Progress runs from 0 to 1.
		/// </summary>
		protected virtual void OnUpdateStatusChanged(string status, double progress)
		{
			UpdateStatusChanged?.Invoke(this, new UpdateStatusEventArgs { Status = status, Progress = progress });
		}
	}
}
