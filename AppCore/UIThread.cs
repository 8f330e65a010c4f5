using System;
using System.Threading.Tasks;
using AppCore;
using Android.OS;
using Xamarin.Forms;
using Android.App;
using Android.Content;

namespace AppCore
{
	/// <summary>
	/// This is our replacement for Device.BeginInvokeOnMainThread.
	/// The action runs directly when called on the main thread, otherwise it is posted to the main thread.
	/// </summary>
	public static class UIThread
	{
		public static async Task Run(Action action)
		{
			await Run(() => {
				action();
				return Task.FromResult(0);
			});
		}
		
		/// <summary>
		/// The caller's stack trace is captured here so it can be logged if the action never runs.
		/// </summary>
		public static async Task Run(Func<Task> asyncAction)
		{
			await StacktraceObservingRun(asyncAction, System.Environment.StackTrace);
		}

		private static async Task StacktraceObservingRun(Func<Task> asyncAction, string stacktrace)
		{
			// If Forms is not ready, the action is dropped and only the stack trace is logged.
			if (await IsFormsInitialized())
			{
				await MobileRunOnUiThread(asyncAction, stacktrace);
			}
			else
			{
				Report.BusinessLogic(nameof(StacktraceObservingRun), stacktrace);
			}
		}

		//ScreenTestRunOnUiThread is a copy of the implementation of UIThread, when the screen modus of testing is enabled. This is necessary, because UIThread.Run uses Xamarin.Forms.Device, which does not work for testing. Device is only for Xamarin.Forms.
		private static async Task ScreenTestRunOnUiThread(Func<Task> action)
		{
			await action();
		}

		/// <summary>
		/// The task completes when the action finishes, and faults with the action's exception.
		/// </summary>
		private static Task MobileRunOnUiThread(Func<Task> action, string stacktrace)
		{
			TaskCompletionSource<bool> completer = new TaskCompletionSource<bool>();
			try
			{
				Action executor = async () => {
					try
					{
						await action();
						completer.SetResult(true);
					}
					catch(Exception ex)
					{
						completer.SetException(ex);
					}
				};

				// Runs inline on the main thread, so an action that waits on the main thread
				// cannot deadlock.
				if(IsMainThread)
				{
					executor();
				}
				else
				{
					Device.BeginInvokeOnMainThread(executor);
				}
			}
			catch(Exception ex)
			{
				// A failed dispatch completes the task normally rather than faulting it.
				Report.BusinessLogic(nameof(MobileRunOnUiThread), stacktrace);
				Report.Warning("Error while executing Device.BeginInvokeOnMainThread(): ", ex);
				completer.SetResult(false);
			}
			return completer.Task;
		}

		/// <summary>
		/// Polls every 100 ms and gives up after about 22 tries, roughly 2.2 seconds.
		/// </summary>
		private static async Task<bool> IsFormsInitialized()
		{
			if (!Forms.IsInitialized)
			{
				int count = 0;
				while (!Forms.IsInitialized)
				{
					if (count > 20)
					{
						return false;
					}
					await Task.Delay(100);
					Report.BusinessLogic(nameof(IsFormsInitialized), $"waiting for forms to initialize (#{count} retry)");
					count++;
				}
			}
			return true;
		}

		private static bool IsMainThread => Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread();
	}
}
