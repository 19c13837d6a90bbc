/*
 * Checks two settings classes against real files: the brand config comes from brand.json beside
 * the test program and cannot be saved, while the user settings flip one value, write prefs.jdat,
 * and read it back.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedDesktop;
using SharedDesktop.Brand;
using Utilizr.Info;
using Xunit;

namespace GUI.Mac.Tests
{
	// The project's settings files rest on Utilizr's Loadable: these go through the project's own
	// Loadable classes.
	public class UtilizrUseTests
	{
		[Fact]
		public void BrandConfigIsReadFromBrandJsonBesideTheProgram ()
		{
			var file = JObject.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "brand.json")));

			Assert.Equal ((string)file ["BrandName"], Config.Instance.BrandName);
			Assert.Equal ((string)file ["BrandDisplayName"], Config.Instance.BrandDisplayName);
			// The brand config is only read, so saving it must throw.
			Assert.Throws<InvalidOperationException> (() => Config.SaveInstance ());
		}

		[Fact]
		public void SettingsAreSavedToPrefsUnderHomeAndLoadBack ()
		{
			var settings = Settings.Instance;
			bool before = settings.ShowMarketingMessages;
			int saved = 0;
			EventHandler onSaved = (s, e) => saved++;
			settings.Saved += onSaved;
			try {
				settings.ShowMarketingMessages = !before;
				Settings.SaveInstance ();

				string path = Path.Combine (AppInfo.DataDirectory, "prefs.jdat");
				// The file must lie under the temporary HOME that TestHome sets, never the real
				// home folder.
				Assert.StartsWith (Environment.GetEnvironmentVariable ("HOME"), path);
				Assert.Equal (1, saved);
				var loaded = JsonConvert.DeserializeObject<Settings> (File.ReadAllText (path));
				Assert.Equal (!before, loaded.ShowMarketingMessages);
				Assert.Equal (settings.ReleaseStream, loaded.ReleaseStream);
			} finally {
				// Undo the flip and save again, so later tests find the setting as it was.
				settings.Saved -= onSaved;
				settings.ShowMarketingMessages = before;
				Settings.SaveInstance ();
			}
		}
	}
}
