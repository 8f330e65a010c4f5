// Stand-in for PerpetualEngine.Storage (SimpleStorage): key/value groups, one JSON file per group under the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Newtonsoft.Json;

namespace PerpetualEngine.Storage
{
	public interface IIdentifiable
	{
		string Id { get; }
	}

	public class SimpleStorage
	{
		static readonly object sync = new object();
		static Dictionary<string, Dictionary<string, string>> groups = new Dictionary<string, Dictionary<string, string>>();
		internal static string Folder = "";

		public static Func<string, SimpleStorage> EditGroup = name => new SimpleStorage(name);

		public static implicit operator SimpleStorage(string group) => EditGroup(group);

		/// <summary>Files are read anew after each call, so a new context never sees another's cache.</summary>
		public static void SetContext(Context context)
		{
			lock (sync) {
				Folder = context.FilesDir.AbsolutePath;
				groups = new Dictionary<string, Dictionary<string, string>>();
			}
			ListRegistry.Clear();
		}

		readonly string group;

		public SimpleStorage(string group)
		{
			this.group = group;
		}

		/// <summary>
		/// This stub keeps each group as a JSON file, where the Android library keeps groups in
		/// shared preferences.
		/// </summary>
		string FilePath => Path.Combine(Folder, "SimpleStorage", Uri.EscapeDataString(group) + ".json");

		Dictionary<string, string> Data {
			get {
				if (!groups.TryGetValue(group, out var data)) {
					data = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
					groups[group] = data;
				}
				return data;
			}
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
		}

		public string Get(string key) => Get(key, (string)null);

		public string Get(string key, string defaultValue)
		{
			lock (sync)
				return Data.TryGetValue(key, out var value) ? value : defaultValue;
		}

		public T Get<T>(string key) => Get(key, default(T));

		public T Get<T>(string key, T defaultValue)
		{
			var raw = Get(key);
			if (raw == null)
				return defaultValue;
			if (typeof(T) == typeof(string))
				return (T)(object)raw;
			return JsonConvert.DeserializeObject<T>(raw);
		}

		public void Put(string key, string value)
		{
			lock (sync) {
				Data[key] = value;
				Save();
			}
		}

		public void Put<T>(string key, T value)
		{
			Put(key, value as string ?? JsonConvert.SerializeObject(value));
		}

		public void Delete(string key)
		{
			lock (sync) {
				if (Data.Remove(key))
					Save();
			}
		}

		public bool HasKey(string key)
		{
			lock (sync)
				return Data.ContainsKey(key);
		}
	}
}
