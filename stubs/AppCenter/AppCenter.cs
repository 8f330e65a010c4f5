// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes: sends nothing and reports no crash.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
	/// <summary>
	/// Start, TrackError and the crash events do nothing here, unlike the App Center SDK, which
	/// starts services and sends reports.
	/// </summary>
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

	public class ErrorReport
	{
		public DateTimeOffset AppErrorTime { get; set; }
	}

	public class ErrorAttachmentLog
	{
		public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog();
	}

	public static class Crashes
	{
		static bool enabled = true;

		public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

		public static event EventHandler SendingErrorReport { add { } remove { } }
		public static event EventHandler SentErrorReport { add { } remove { } }
		public static event EventHandler FailedToSendErrorReport { add { } remove { } }

		public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);

		public static Task SetEnabledAsync(bool enabled)
		{
			Crashes.enabled = enabled;
			return Task.CompletedTask;
		}

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
		{
		}
	}
}
