/*
 * One stored crash: the time it was saved and the exception's Data as strings, the shape
 * CrashStorage writes as JSON.
 */
using System;
using System.Collections.Generic;

namespace AppCore
{
	public class CrashData
	{
		public DateTimeOffset CrashTime { get; set; }
		public Dictionary<string, string> Data { get; set; }
	}
}
