/*
 * Every entry point ends in Log, which stamps the line with time, category and sender, writes it
 * to the debug output and appends it to a bounded queue. LogInfoHistory joins that queue with
 * newlines. The queue is locked on both sides, so calls from several threads can mix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AppCore
{
	/// <summary>
	/// Log of the app's flow; the last lines are kept for crash reports, warnings also go to the
	/// issue tracking.
	/// </summary>
	public static class Report
	{
		/// <summary>
		/// Once the queue holds more than this, each new line pushes out the oldest, so at most 200
		/// lines stay.
		/// </summary>
		const int HistoryLength = 200;
		static readonly Queue<string> history = new Queue<string>();

		public static object LogInfoHistory
		{
			get
			{
				lock (history)
					return string.Join("\n", history);
			}
		}

		public static void UIFlow(object sender, string message)
		{
			Log("UI", sender, message);
		}

		public static void BusinessLogic(object sender, string message, params object[] details)
		{
			// Details follow the message with no separator and are joined by single spaces:
			// "Saved" with details 3 and "x" gives "Saved3 x".
			Log("Logic", sender, message + string.Join(" ", details));
		}

		public static void NetworkCommunication(object sender, string message, params object[] details)
		{
			Log("Network", sender, message + string.Join(" ", details));
		}

		public static void Warning(string message, Exception e = null)
		{
			Log("Warning", null, message + (e == null ? "" : " " + e));
			// Without an exception, a new Exception carrying the message is tracked instead.
			SharedApp.IssueTracking?.TrackWarning(e ?? new Exception(message));
		}

		public static void LogCrash(Exception e)
		{
			Log("Crash", null, e.ToString());
		}

		static void Log(string category, object sender, string message)
		{
			// A string sender is written as is, any other sender by its type name, and a null
			// sender as nothing.
			var line = $"{DateTime.Now:HH:mm:ss.fff} {category} {sender as string ?? sender?.GetType().Name}: {message}";
			Debug.WriteLine(line);
			lock (history)
			{
				history.Enqueue(line);
				if (history.Count > HistoryLength)
					history.Dequeue();
			}
		}
	}
}
