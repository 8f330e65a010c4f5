/*
 * Keeps crash data in the app-private JSON file CrashReports.json, so it outlives the crashed
 * process until the report is sent. Save, Load and Remove each read the whole list from the file,
 * and Save and Remove write the whole list back. Entries are found by time: Load by nearness,
 * Remove by exact match.
 */
using PerpetualEngine.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;

namespace AppCore
{
	public class CrashStorage
	{
		const string crashesKey = "List";
		const string fileName = "CrashReports.json";

		static SimpleStorage Storage
		{
			get
			{
				return SimpleStorage.EditGroup("Crashes");
			}
		}

		static List<CrashData> Crashes
		{
			get
			{
				// The whole file is read on every access. A missing, unreadable, empty or truncated
				// file counts as an empty list.
				try
				{
					return JsonConvert.DeserializeObject<List<CrashData>>(LoadString()) ?? new List<CrashData>();
				}
				catch (JsonException)
				{
					return new List<CrashData>();
				}
			}
			set
			{
				WriteString(JsonConvert.SerializeObject(value));
			}
		}

		public static CrashData Load(DateTimeOffset crashTime)
		{
			// Takes the entry nearest in time. Example: entries at 10:00:00 and 10:00:40 with a
			// report at 10:00:05 give the first, 5 s off, which is returned. A report at 10:01:30
			// is 50 s from the nearest, so null. An empty list gives null.
			var crash = Crashes.OrderBy(c => Math.Abs((c.CrashTime - crashTime).TotalMilliseconds)).FirstOrDefault();
			if (crash != null)
			{
				var timeDifference = Math.Abs((crash.CrashTime - crashTime).TotalSeconds);
				if (timeDifference < 30)
				{
					return crash;
				}
			}
			return null;
		}

		public static void Save(Exception exception)
		{
			var crashData = new CrashData();
			crashData.CrashTime = DateTimeOffset.Now;
			crashData.Data = new Dictionary<string, string>();
			foreach (var key in exception.Data.Keys)
			{
				crashData.Data.Add(key.ToString(), exception.Data[key].ToString());
			}

			// The getter builds a fresh list on every read, so the changed list must be assigned
			// back to reach the file.
			var crashes = Crashes;
			crashes.Add(crashData);
			Crashes = crashes;
		}

		public static void Remove(DateTimeOffset crashTime)
		{
			var crashes = Crashes;
			var crash = crashes.FirstOrDefault(c => c.CrashTime == crashTime);
			if (crash != null)
			{
				crashes.Remove(crash);
				Crashes = crashes;
			}
		}

		static string LoadString()
		{
			try
			{
				using (StreamReader streamReader = new StreamReader(SharedApp.Context.OpenFileInput(fileName)))
				{
					return streamReader.ReadToEnd();
				}
			}
			catch
			{
				// Any read failure, including a file that does not exist yet, counts as an empty
				// JSON array.
				return "[]";
			}
		}

		static void WriteString(string content)
		{
			// Private mode replaces the file's contents, so each write stores the full list.
			using (StreamWriter streamWriter = new StreamWriter(SharedApp.Context.OpenFileOutput(fileName, FileCreationMode.Private)))
			{
				streamWriter.Write(content);
			}
		}
	}
}
