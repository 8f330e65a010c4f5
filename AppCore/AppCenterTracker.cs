/*
 * Reports crashes and warnings to App Center Crashes. Init hooks the Android unhandled-exception
 * raiser and then starts App Center. When a crash happens, the log history is added to the
 * exception and its Data is saved to CrashStorage. When App Center later sends that report, it
 * calls GetErrorAttachment, which finds the saved entry within 30 seconds of the report's error
 * time, turns each Data entry into a text attachment and deletes the entry. Warnings skip storage
 * and attach their Data directly.
 */
using System;
using System.Collections.Generic;
using AppCore;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace AppCore
{
	public class AppCenterTracker : Tracker
	{
		public override bool Enabled
		{
			// Blocks the calling thread until the async App Center call finishes; the setter does
			// the same.
			get => Crashes.IsEnabledAsync().Result;
			set => Crashes.SetEnabledAsync(value).Wait();
		}

		public override void Init(string apiKey, bool isApproved)
		{
			Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) =>
			{
				ProcessUnhandledException(e.Exception);
			};
			Start(apiKey, isApproved);
		}

		void Start(string apiKey, bool isApproved)
		{
			AppCenter.Start(apiKey, typeof(Crashes));
			// App Center calls this when it sends a crash report, so the stored data of an earlier
			// crash is attached then.
			Crashes.GetErrorAttachments = GetErrorAttachment;
			// Crash reporting follows the user's approval; with isApproved false, App Center
			// starts but Crashes is disabled.
			Crashes.SetEnabledAsync(isApproved).Wait();
		}

		void ProcessUnhandledException(Exception exception)
		{
			Report.LogCrash(exception);
			// Must run before Save, because Save copies exception.Data, and this adds the log
			// history that then becomes the "AdditionalExeptionData.txt" attachment.
			AdditionalExceptionData(exception);
			CrashStorage.Save(exception);
		}

		IEnumerable<ErrorAttachmentLog> GetErrorAttachment(ErrorReport report)
		{
			var crashData = CrashStorage.Load(report.AppErrorTime);
			var attachments = new List<ErrorAttachmentLog>();
			if(crashData != null)
			{
				foreach (var key in crashData.Data.Keys)
				{
					var data = crashData.Data[key];
					attachments.Add(
						ErrorAttachmentLog.AttachmentWithText(data.ToString(), key + ".txt"));
				}
				// Removed by the entry's own CrashTime, which Remove matches exactly, so each
				// saved crash is attached to one report only.
				CrashStorage.Remove(crashData.CrashTime);
			}
			return attachments;
		}

		/// <summary>
		/// writes a couple of messages to the console directly from the tracker
		/// </summary>
		public override void EnableDebugging()
		{
			Crashes.SendingErrorReport += (sender, e) => { Console.WriteLine("*** IssueTracking SendingErrorReport"); };
			Crashes.SentErrorReport += (sender, e) => { Console.WriteLine("*** IssueTracking SentErrorReport"); };
			Crashes.FailedToSendErrorReport += (sender, e) => { Console.WriteLine("*** IssueTracking FailedToSendErrorReport"); };
		}

		public override void TrackWarning(Exception e)
		{
			List<ErrorAttachmentLog> applicationLogList = new List<ErrorAttachmentLog>();
			foreach(var key in e.Data.Keys)
			{
				// Data keys are objects, so ToString builds the file name; each entry becomes
				// "<key>.txt".
				applicationLogList.Add(
						ErrorAttachmentLog.AttachmentWithText(e.Data[key].ToString(), key.ToString() + ".txt"));
			}
			Crashes.TrackError(e, null, applicationLogList.ToArray());
		}
	}
}
