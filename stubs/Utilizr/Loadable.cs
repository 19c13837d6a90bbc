// Stands in for the maker's Utilizr library: a settings object kept as one JSON file, loaded once on first use.
using System;
using System.IO;
using Newtonsoft.Json;
using Utilizr.Async;

namespace Utilizr
{
	public abstract class Loadable<T> where T : Loadable<T>, new()
	{
		static readonly object LOCK = new object();
		static T _instance;

		public event EventHandler Saved;

		public static T Instance {
			get {
				lock (LOCK) {
					if (_instance == null)
						_instance = Load();
					return _instance;
				}
			}
		}

		static T Load()
		{
			var item = new T();
			string path = item.getLoadPath();
			if (!File.Exists(path))
				return item;
			string json = item.CustomDesializeStep(File.ReadAllText(path));
			return JsonConvert.DeserializeObject<T>(json) ?? item;
		}

		public static void SaveInstance()
		{
			Instance.Save();
		}

		public static IAsyncResult SaveInstanceAsync()
		{
			return AsyncHelper.BeginExecute(SaveInstance);
		}

		// An empty or null path saves to getLoadPath().
		public void Save(string path = null)
		{
			if (string.IsNullOrEmpty(path))
				path = getLoadPath();
			lock (LOCK) {
				string text = CustomSerializeStep(JsonConvert.SerializeObject(this, Formatting.Indented));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, text);
			}
			Saved?.Invoke(this, EventArgs.Empty);
		}

		protected abstract string CustomDesializeStep(string source);

		protected abstract string CustomSerializeStep(string source);

		protected abstract string getLoadPath();
	}
}
