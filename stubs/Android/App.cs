// Stand-in for the Android platform (Mono.Android): Android.App (activities, application, services, dialogs,
// notifications) and Android.Service.Notification. The lifecycles are driven by Android.StandIn.Emulator.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App {
	/// <summary>
	/// Imitates the Android.App classes: an activity's lifecycle hooks report to
	/// Emulator.Callbacks, and internal Perform methods let the emulator call them. Dialogs report
	/// to the emulator when shown or dismissed, and notifications and channels go into shared
	/// Emulator dictionaries by id. Most setters here only record a value for later inspection.
	/// </summary>
	public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
	public enum StartCommandResult { Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
	[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
	public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }
	[Flags] public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }
	[Flags] public enum PendingIntentFlags { Immutable = 0x4000000, UpdateCurrent = 0x8000000, OneShot = 0x40000000 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute {
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public bool NoHistory { get; set; }
		public bool HardwareAccelerated { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute {
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute {
		public bool Exported { get; set; }
	}

	internal enum LifeState { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

	public class Activity : ContextWrapper {
		internal LifeState State;
		internal bool Finishing;
		internal readonly FrameLayout Decor;
		internal readonly Menu OptionsMenu;
		readonly ActionBar actionBar;
		readonly Window window = new Window();

		public Activity() {
			Decor = new FrameLayout(this) { Id = Android.Resource.Id.Content };
			actionBar = new ActionBar(this);
			OptionsMenu = new Menu(this);
		}

		protected virtual void OnCreate(Bundle savedInstanceState) => Emulator.Callbacks(c => c.OnActivityCreated(this, savedInstanceState));
		protected virtual void OnStart() => Emulator.Callbacks(c => c.OnActivityStarted(this));
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() => Emulator.Callbacks(c => c.OnActivityResumed(this));
		protected virtual void OnPause() => Emulator.Callbacks(c => c.OnActivityPaused(this));
		protected virtual void OnStop() => Emulator.Callbacks(c => c.OnActivityStopped(this));
		protected virtual void OnDestroy() => Emulator.Callbacks(c => c.OnActivityDestroyed(this));
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnBackPressed() => Finish();
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		public Intent Intent { get; set; }
		public ActionBar ActionBar => actionBar;
		public Window Window => window;
		public IWindowManager WindowManager { get; } = new WindowManagerImpl();
		public Application Application => Emulator.Application;
		public MenuInflater MenuInflater => new MenuInflater(this);
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		public void SetContentView(int layoutResID) {
			Decor.RemoveAllViews();
			LayoutInflater.From(this).Inflate(layoutResID, Decor, true);
		}

		public void SetContentView(View view) {
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		public View FindViewById(int id) => actionBar.Bar.FindViewById(id) ?? OptionsMenu.FindActionView(id) ?? Decor.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

		public void Finish() => Emulator.Finish(this);
		public void RunOnUiThread(Action action) => Emulator.RunOnUiThread(action);
		/// <summary>
		/// Does nothing in this stub, while on Android it sets the enter and exit animations for
		/// the next activity switch.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		public void InvalidateOptionsMenu() => Emulator.Post(() => { if (State < LifeState.Destroyed) Emulator.BuildMenu(this); });
		/// <summary>
		/// Always false in this stub, unlike Android, which returns true after the user has denied
		/// the permission without choosing not to be asked again.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) => false;
		public void RequestPermissions(string[] permissions, int requestCode) => Emulator.RequestPermissions(this, permissions, requestCode);

		internal void PerformCreate(Bundle b) => OnCreate(b);
		internal void PerformStart() => OnStart();
		internal void PerformPostCreate(Bundle b) => OnPostCreate(b);
		internal void PerformResume() => OnResume();
		internal void PerformPause() => OnPause();
		internal void PerformStop() => OnStop();
		internal void PerformDestroy() => OnDestroy();
		internal virtual void FragmentsCreate() { }
		internal virtual void FragmentsResume() { }
		internal virtual void FragmentsPause() { }
		internal virtual void FragmentsDestroy() { }
		internal virtual void FragmentsCreateMenu(IMenu menu) { }
		internal virtual bool FragmentsItemSelected(IMenuItem item) => false;
	}

	/// The action bar: title, logo, display flags, and a Home view in a FrameLayout with FrameLayout.LayoutParams.
	public class ActionBar : Java.Lang.Object {
		internal readonly LinearLayout Bar;
		Java.Lang.ICharSequence title;

		internal ActionBar(Context context) {
			Bar = new LinearLayout(context);
			var frame = new FrameLayout(context);
			frame.AddView(new View(context) { Id = Android.Resource.Id.Home }, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
			Bar.AddView(frame);
		}

		public bool IsShowing { get; private set; } = true;
		public bool DisplayHomeAsUpEnabled { get; private set; }
		public bool HomeButtonEnabled { get; private set; }
		public bool DisplayShowTitleEnabled { get; private set; } = true;
		public bool DisplayShowHomeEnabled { get; private set; }
		public int Logo { get; private set; }
		public string Title { get => title?.ToString(); set => title = value == null ? null : new CharSequence(value); }
		public Java.Lang.ICharSequence TitleFormatted { get => title; set => title = value; }
		public void Hide() { IsShowing = false; Bar.Visibility = ViewStates.Gone; }
		public void Show() { IsShowing = true; Bar.Visibility = ViewStates.Visible; }
		public void SetDisplayHomeAsUpEnabled(bool value) => DisplayHomeAsUpEnabled = value;
		public void SetHomeButtonEnabled(bool value) => HomeButtonEnabled = value;
		public void SetDisplayShowTitleEnabled(bool value) => DisplayShowTitleEnabled = value;
		public void SetDisplayShowHomeEnabled(bool value) => DisplayShowHomeEnabled = value;
		public void SetLogo(int resId) => Logo = resId;
	}

	public class Application : ContextWrapper {
		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		public Application() { }
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

		public interface IActivityLifecycleCallbacks {
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public abstract class Service : ContextWrapper {
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public abstract IBinder OnBind(Intent intent);
		public virtual void OnDestroy() { }
	}

	/// A dialog is recorded in Emulator.Dialogs while it is showing.
	public class Dialog : Java.Lang.Object, IDialogInterface {
		internal Action Dismissed;
		public Dialog(Context context) { Context = context; }
		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string Title { get; protected set; }
		public View ContentView { get; protected set; }
		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title) => Title = title;
		public void SetContentView(View view) => ContentView = view;
		public void SetCancelable(bool flag) => Cancelable = flag;

		public virtual void Show() {
			if (IsShowing)
				return;
			IsShowing = true;
			Emulator.DialogShown(this);
		}

		public void Dismiss() {
			if (!IsShowing)
				return;
			IsShowing = false;
			Emulator.DialogClosed(this);
			DismissEvent?.Invoke(this, EventArgs.Empty);
			Dismissed?.Invoke();
		}

		public void Cancel() {
			if (IsShowing)
				CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
	}

	/// Button taps dismiss the dialog and post the button's handler; taps on a dismissed dialog are ignored.
	public class AlertDialog : Dialog {
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }
		public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;

		internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler) {
			var button = new Button(Context) { Text = text };
			button.Click += (s, e) => {
				if (!IsShowing)
					return;
				Dismiss();
				if (handler != null)
					Emulator.Post(() => handler(this, new DialogClickEventArgs(which)));
			};
			buttons[which] = button;
		}

		public class Builder : Java.Lang.Object {
			readonly AlertDialog dialog;
			public Builder(Context context) { dialog = new AlertDialog(context); }
			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }
			public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
			public AlertDialog Create() => dialog;
			public AlertDialog Show() { dialog.Show(); return dialog; }
		}
	}

	/// The positive button ("OK") raises DateSet with the current date; UpdateDate picks another one.
	public class DatePickerDialog : AlertDialog {
		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context) {
			DateSet += callBack;
			UpdateDate(year, monthOfYear, dayOfMonth);
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) => DateSet?.Invoke(this, new DateSetEventArgs(Date.Year, Date.Month - 1, Date.Day)));
			SetButton((int)DialogButtonType.Negative, "Abbrechen", null);
		}

		public DateTime Date { get; private set; }
		public event EventHandler<DateSetEventArgs> DateSet;
		public void UpdateDate(int year, int monthOfYear, int dayOfMonth) => Date = new DateTime(year, monthOfYear + 1, dayOfMonth);

		public class DateSetEventArgs : EventArgs {
			public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
			public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
		}
	}

	/// The positive button ("OK") raises TimeSet with the current time; UpdateTime picks another one.
	public class TimePickerDialog : AlertDialog {
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context) {
			TimeSet += callBack;
			UpdateTime(hourOfDay, minute);
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) => TimeSet?.Invoke(this, new TimeSetEventArgs(Hour, Minute)));
			SetButton((int)DialogButtonType.Negative, "Abbrechen", null);
		}

		public int Hour { get; private set; }
		public int Minute { get; private set; }
		public event EventHandler<TimeSetEventArgs> TimeSet;
		public void UpdateTime(int hourOfDay, int minuteOfHour) { Hour = hourOfDay; Minute = minuteOfHour; }

		public class TimeSetEventArgs : EventArgs {
			public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}

	public class PendingIntent : Java.Lang.Object {
		PendingIntent(Intent intent) { Intent = intent; }
		public Intent Intent { get; }
		/// <summary>
		/// Context, requestCode and flags are ignored, so each call makes a new PendingIntent
		/// around the given intent. On Android, requestCode and flags such as UpdateCurrent decide
		/// whether a matching pending intent is reused or updated.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
	}

	public class NotificationChannel : Java.Lang.Object {
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; }
	}

	/// Title and text are kept in Extras (ExtraTitle, ExtraText) as on Android.
	public class Notification : Java.Lang.Object {
		public const string CategoryEvent = "event";
		public const string ExtraTitle = "android.title";
		public const string ExtraText = "android.text";
		public const string ExtraBigText = "android.bigText";

		public Bundle Extras { get; } = new Bundle();
		public string ChannelId { get; private set; }
		public string Category { get; private set; }
		public int Color { get; private set; }
		public int SmallIcon { get; private set; }
		public PendingIntent ContentIntent { get; private set; }

		public class Builder : Java.Lang.Object {
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(Java.Lang.ICharSequence title) { n.Extras.PutString(ExtraTitle, title?.ToString()); return this; }
			public Builder SetContentTitle(string title) { n.Extras.PutString(ExtraTitle, title); return this; }
			public Builder SetContentText(string text) { n.Extras.PutString(ExtraText, text); return this; }
			public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
			public Builder SetStyle(Style style) { if (style is BigTextStyle b) n.Extras.PutString(ExtraBigText, b.Text); return this; }
			public Builder SetColor(int argb) { n.Color = argb; return this; }
			public Builder SetCategory(string category) { n.Category = category; return this; }
			public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
			/// <summary>
			/// SetDefaults and SetOnlyAlertOnce keep nothing in this stub, while on Android they
			/// set the notification's sound, vibration and lights and whether an update alerts
			/// again.
			/// </summary>
			public Builder SetDefaults(NotificationDefaults defaults) => this;
			public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			public Notification Build() => n;
		}

		public abstract class Style : Java.Lang.Object { }

		public class BigTextStyle : Style {
			internal string Text;
			public BigTextStyle BigText(string cs) { Text = cs; return this; }
		}
	}

	/// Keeps the notifications by id; Emulator.Notifications shows them.
	public class NotificationManager : Java.Lang.Object {
		internal static readonly NotificationManager Instance = new NotificationManager();
		public static NotificationManager FromContext(Context context) => Instance;
		/// <summary>
		/// Replaces any channel with the same id outright. Android instead keeps an existing
		/// channel's settings and updates only some of them, such as its name.
		/// </summary>
		public void CreateNotificationChannel(NotificationChannel channel) => Emulator.Channels[channel.Id] = channel;
		/// <summary>
		/// No check is made that ChannelId names a created channel, unlike Android 8 and later,
		/// which does not post a notification whose channel does not exist.
		/// </summary>
		public void Notify(int id, Notification notification) { lock (Emulator.Notifications) Emulator.Notifications[id] = notification; }
		public void Cancel(int id) { lock (Emulator.Notifications) Emulator.Notifications.Remove(id); }
		public void CancelAll() { lock (Emulator.Notifications) Emulator.Notifications.Clear(); }
		public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications() {
			lock (Emulator.Notifications)
				return Emulator.Notifications.Select(p => new Android.Service.Notification.StatusBarNotification(p.Key, p.Value)).ToArray();
		}
	}
}

namespace Android.Service.Notification {
	public class StatusBarNotification : Java.Lang.Object {
		internal StatusBarNotification(int id, Android.App.Notification notification) { Id = id; Notification = notification; }
		public int Id { get; }
		public Android.App.Notification Notification { get; }
	}
}
