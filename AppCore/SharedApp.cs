/*
 * Static app-wide state: version, platform, screen, analytics, issue tracking, Android context and
 * current activity. Constructing a subclass sets IssueTracking and subscribes to the message bus
 * so that IsInForeground follows background and foreground changes. CurrentActivity raises
 * CurrentActivityChanged only when a different activity is assigned.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using AndroidX.Core.Content;
using AppCore;
using AppCore.Geo;
using AppCore.InputForm;
using AppCore.IssueReporting;
using AppCore.Map;
using PerpetualEngine.Storage;

namespace AppCore
{
	public abstract class SharedApp
	{
		public static string Version;
		public static string AppName;
		public static TargetPlatform Platform;
		public static Screen Screen;
		public static IAnalytics Analytics = new DummyAnalytics();
		public static IssueTracking IssueTracking;

		public static Context Context;
		private static Activity currentActivity;

		public static bool IsTablet { get; set; }
		/// <summary>
		/// Stays false until the first OnEnterForeground message.
		/// </summary>
		public static bool IsInForeground = false;

		public static event Action CurrentActivityChanged = () => { };

		protected SharedApp(IssueTracking issueTracking)
		{
			IssueTracking = issueTracking;

			MessageBusBase.OnEnterBackground += () => { IsInForeground = false; };
			MessageBusBase.OnEnterForeground += () => { IsInForeground = true; };
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
			Screen.Clear();
		}

		public static Activity CurrentActivity
		{
			get => currentActivity;
			set
			{
				// Reference comparison, so assigning the same activity again raises nothing.
				if (currentActivity != value)
				{
					currentActivity = value;
					CurrentActivityChanged();
				}
			}
		}

		public static Color GetColor(int resourceId)
		{
			// Needs Context set first; ContextCompat resolves the color for the running Android
			// version.
			return new Color(ContextCompat.GetColor(Context, resourceId));
		}
	}
}
