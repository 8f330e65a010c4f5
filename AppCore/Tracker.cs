/*
 * Base for crash trackers, declaring init, warning tracking, enabling and debugging.
 * AdditionalExceptionData stores the Report log history in an exception's Data under a fixed key,
 * so trackers send it along.
 */
using System;

namespace AppCore
{
	public abstract class Tracker
	{
		protected static string AdditionalExceptionDataKey = "AdditionalExeptionData";

		public abstract void Init(string apiKey, bool isApproved);

		public abstract void TrackWarning(Exception e);

		public abstract bool Enabled { get; set; }

		public abstract void EnableDebugging();

		protected void AdditionalExceptionData(Exception exception)
		{
			if (exception != null)
			{
				// Data.Add throws on a duplicate key, so calling this twice for one exception
				// fails.
				exception.Data.Add(AdditionalExceptionDataKey, Report.LogInfoHistory.ToString());
			}
		}
	}
}
