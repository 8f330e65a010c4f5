// Stand-in for the Android platform (Mono.Android): the control surface for the launcher and tests, and the
// driver of the application, activity and service lifecycles.
//
// Android.StandIn.Emulator (static):
//   BaseDirectory        where res/, assets/ and AndroidManifest.xml are (default AppContext.BaseDirectory).
//   AppDataDir           the app's data folder: files/ (Context.FilesDir) and external/ (external storage). Set before Boot.
//   Boot(type)           starts the UI thread, creates the [Application] class (or the given type) through its
//                        (IntPtr, JniHandleOwnership) ctor, runs OnCreate and starts the [Activity(MainLauncher = true)].
//   Run(action)/Run(func) run on the UI thread and wait, rethrowing exceptions; Post(action) queues an action.
//   WaitFor(cond, timeout) evaluates cond on the UI thread until it is true; WaitIdle() waits for an empty queue.
//   Application, CurrentActivity (the resumed top one), Activities (the stack, bottom first).
//   Back()               the back key: cancels the top dialog if it is cancelable, else the activity's OnBackPressed.
//   OptionsMenu, SelectOptionsItem(id) the current activity's action bar menu (id may be Android.Resource.Id.Home).
//   Records: Toasts; Dialogs (the open ones: AlertDialog Title, Message, GetButton((int)DialogButtonType.X)
//            .PerformClick() taps a button; DatePickerDialog.UpdateDate(y, m0, d) then the positive button picks a
//            date); ActiveNotifications by id; Intents sent to other apps; PermissionRequests;
//            GrantedPermissions (what CheckSelfPermission and permission results report); GoogleMaps; Errors (exceptions
//            that reached the UI loop, also raised through AndroidEnvironment.UnhandledExceptionRaiser); Logger.
//   Gestures: PullToRefresh(layout), PanMap(map, lat, lon), MoveMyLocation(map, lat, lon).
//   Shutdown()           stops the UI thread and clears all of the above, so that Boot can run again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

namespace Android.StandIn {
	using Service = Android.App.Service;

	public static class Emulator {
		static UiLoop loop;
		static readonly List<Activity> stack = new List<Activity>();
		static readonly Queue<Intent> launches = new Queue<Intent>();
		static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
		static readonly List<string> toasts = new List<string>();
		static readonly List<Dialog> dialogs = new List<Dialog>();
		static readonly List<Intent> intents = new List<Intent>();
		static readonly List<(string[] Permissions, int RequestCode)> permissionRequests = new List<(string[], int)>();
		static readonly List<Exception> errors = new List<Exception>();
		internal static readonly SortedDictionary<int, Notification> Notifications = new SortedDictionary<int, Notification>();
		internal static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
		internal static readonly List<GoogleMap> Maps = new List<GoogleMap>();
		static int startId;
		internal static int Boots;

		public static string BaseDirectory { get; set; } = AppContext.BaseDirectory;
		public static string AppDataDir { get; set; } = Path.Combine(Path.GetTempPath(), "android-standin");
		public static Action<string> Logger { get; set; } = line => Console.Error.WriteLine("[android] " + line);
		public static ISet<string> GrantedPermissions { get; } = new HashSet<string>();
		public static Application Application { get; private set; }

		public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.ToList(); } }
		public static Activity CurrentActivity { get { lock (stack) return stack.LastOrDefault(a => a.State == LifeState.Resumed); } }
		public static IMenu OptionsMenu => CurrentActivity?.OptionsMenu;
		public static IReadOnlyList<string> Toasts { get { lock (toasts) return toasts.ToList(); } }
		public static IReadOnlyList<Dialog> Dialogs { get { lock (dialogs) return dialogs.ToList(); } }
		public static IReadOnlyDictionary<int, Notification> ActiveNotifications { get { lock (Notifications) return new Dictionary<int, Notification>(Notifications); } }
		public static IReadOnlyList<Intent> Intents { get { lock (intents) return intents.ToList(); } }
		public static IReadOnlyList<(string[] Permissions, int RequestCode)> PermissionRequests { get { lock (permissionRequests) return permissionRequests.ToList(); } }
		public static IReadOnlyList<GoogleMap> GoogleMaps { get { lock (Maps) return Maps.ToList(); } }
		public static IReadOnlyList<Exception> Errors { get { lock (errors) return errors.ToList(); } }
		public static bool IsUiThread => loop != null && Thread.CurrentThread == loop.Thread;

		public static void Boot(Type applicationType = null) {
			if (loop != null)
				throw new InvalidOperationException("The emulator is already booted; call Shutdown first.");
			Directory.CreateDirectory(AppDataDir);
			Boots++;
			loop = new UiLoop();
			Run(() => {
				var types = Types(AppDomain.CurrentDomain.GetAssemblies().Append(applicationType?.Assembly).Append(Assembly.GetEntryAssembly()).Where(a => a != null).Distinct()).ToList();
				applicationType ??= types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute))) ?? typeof(Application);
				var ctor = applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
				Application = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(applicationType, true));
				Application.OnCreate();
				var main = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
				if (main != null) {
					StartActivity(Application, new Intent(Application, main) { Action = "android.intent.action.MAIN" });
					Settle();
				}
			});
		}

		public static void Shutdown() {
			loop?.Stop();
			loop = null;
			Android.OS.Looper.Main = new Android.OS.Looper(null);
			Xamarin.Forms.Forms.Reset();
			Application = null;
			startId = 0;
			lock (stack) stack.Clear();
			lock (launches) launches.Clear();
			lock (services) services.Clear();
			lock (systemServices) systemServices.Clear();
			lock (toasts) toasts.Clear();
			lock (dialogs) dialogs.Clear();
			lock (intents) intents.Clear();
			lock (permissionRequests) permissionRequests.Clear();
			lock (errors) errors.Clear();
			lock (Notifications) Notifications.Clear();
			lock (Maps) Maps.Clear();
			Channels.Clear();
			GrantedPermissions.Clear();
		}

		/// Queues an action on the UI thread; without a booted emulator (e.g. after Shutdown) it is dropped.
		public static void Post(Action action) => loop?.Enqueue(action);

		public static void Run(Action action) => Run<object>(() => { action(); return null; });

		public static T Run<T>(Func<T> func) {
			if (IsUiThread)
				return func();
			if (loop == null)
				throw new InvalidOperationException("The emulator is not booted.");
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(() => {
				try {
					done.SetResult(func());
				} catch (Exception e) {
					done.SetException(e);
				}
			});
			return done.Task.GetAwaiter().GetResult();
		}

		public static bool WaitFor(Func<bool> condition, TimeSpan timeout) {
			var end = DateTime.UtcNow + timeout;
			while (true) {
				if (Run(condition))
					return true;
				if (DateTime.UtcNow > end)
					return false;
				Thread.Sleep(20);
			}
		}

		/// Waits until the UI queue has stayed empty for 50 ms (at most 30 s).
		public static void WaitIdle() {
			var end = DateTime.UtcNow.AddSeconds(30);
			DateTime? idleSince = null;
			while (loop != null && DateTime.UtcNow < end) {
				if (!loop.Idle)
					idleSince = null;
				else if (idleSince == null)
					idleSince = DateTime.UtcNow;
				else if (DateTime.UtcNow - idleSince >= TimeSpan.FromMilliseconds(50))
					return;
				Thread.Sleep(5);
			}
		}

		public static void Back() => Run(() => {
			var dialog = Dialogs.LastOrDefault();
			if (dialog != null) {
				if (dialog.Cancelable)
					dialog.Cancel();
			} else
				CurrentActivity?.OnBackPressed();
		});

		public static void SelectOptionsItem(int id) => Run(() => {
			var activity = CurrentActivity ?? throw new InvalidOperationException("No resumed activity.");
			var item = activity.OptionsMenu.FindItem(id)
				?? (id == Android.Resource.Id.Home ? new MenuItem(id, "Home") : throw new ArgumentException("No options menu item 0x" + id.ToString("x")));
			if (!activity.OnOptionsItemSelected(item))
				activity.FragmentsItemSelected(item);
		});

		public static void PullToRefresh(SwipeRefreshLayout layout) => Run(layout.Pull);
		public static void PanMap(GoogleMap map, double latitude, double longitude) => Run(() => map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(latitude, longitude))));
		public static void MoveMyLocation(GoogleMap map, double latitude, double longitude) =>
			Run(() => map.MoveMyLocation(new Android.Locations.Location("gps") { Latitude = latitude, Longitude = longitude }));

		internal static void Log(string line) => Logger?.Invoke(line);

		internal static void Unhandled(Exception e) {
			lock (errors)
				errors.Add(e);
			Log("unhandled exception on the UI thread: " + e);
			AndroidEnvironment.Raise(e);
		}

		internal static string Folder(string name) => Directory.CreateDirectory(Path.Combine(AppDataDir, name)).FullName;

		internal static IEnumerable<Type> Types(IEnumerable<Assembly> assemblies) {
			foreach (var assembly in assemblies) {
				var name = assembly.GetName().Name;
				if (assembly.IsDynamic || name.StartsWith("System") || name.StartsWith("Microsoft") || name.StartsWith("Xamarin.Forms") || name.StartsWith("xunit") || name == "netstandard" || name == "mscorlib" || name == "Newtonsoft.Json")
					continue;
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (var type in types)
					yield return type;
			}
		}

		internal static Java.Lang.Object SystemService(string name) {
			lock (systemServices) {
				if (!systemServices.TryGetValue(name, out var service))
					systemServices[name] = service = name switch {
						Context.LocationService => new Android.Locations.LocationManager(),
						Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
						Context.PowerService => new Android.OS.PowerManager(),
						Context.NotificationService => NotificationManager.Instance,
						_ => null
					};
				return service;
			}
		}

		internal static void RunOnUiThread(Action action) {
			if (IsUiThread)
				action();
			else
				Post(action);
		}

		internal static void ToastShown(string text) {
			lock (toasts)
				toasts.Add(text);
			Log("toast: " + text);
		}

		internal static void DialogShown(Dialog dialog) { lock (dialogs) dialogs.Add(dialog); }
		internal static void DialogClosed(Dialog dialog) { lock (dialogs) dialogs.Remove(dialog); }

		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode) {
			lock (permissionRequests)
				permissionRequests.Add((permissions, requestCode));
			var results = permissions.Select(p => GrantedPermissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
			Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
		}

		internal static void StartService(Intent intent) => Post(() => {
			if (!services.TryGetValue(intent.ComponentType, out var service)) {
				service = (Service)Activator.CreateInstance(intent.ComponentType, true);
				lock (services)
					services[intent.ComponentType] = service;
				service.OnCreate();
			}
			service.OnStartCommand(intent, 0, ++startId);
		});

		internal static bool StopService(Intent intent) {
			bool running;
			lock (services)
				running = services.ContainsKey(intent.ComponentType);
			Post(() => {
				Service service;
				lock (services)
					if (!services.Remove(intent.ComponentType, out service))
						return;
				service.OnDestroy();
			});
			return running;
		}

		// Activities: starts and finishes are queued and carried out on the UI thread in Android's order (the old
		// one pauses, the new one is created, started and resumed, then the old one stops and, when finishing or
		// NoHistory, is destroyed).
		internal static void StartActivity(Context from, Intent intent) {
			if (from.Boot != Boots)
				return; // a context of an ended process (before Shutdown) starts nothing
			if (intent.ComponentType == null) {
				lock (intents)
					intents.Add(intent);
				Log("intent to another app: " + intent);
				return;
			}
			lock (launches)
				launches.Enqueue(intent);
			Post(Settle);
		}

		internal static void Finish(Activity activity) {
			activity.Finishing = true;
			Post(Settle);
		}

		static void Settle() {
			while (true) {
				Intent intent;
				lock (launches)
					if (!launches.TryDequeue(out intent))
						break;
				Launch(intent);
			}
			var all = Activities;
			var top = all.LastOrDefault(a => !a.Finishing);
			foreach (var a in all.Where(a => a != top && a.State == LifeState.Resumed))
				Pause(a);
			if (top != null && top.State != LifeState.Resumed && top.State >= LifeState.Started) {
				if (top.State == LifeState.Stopped)
					Start(top);
				Resume(top);
			}
			foreach (var a in all.Where(a => a != top)) {
				if (a.State == LifeState.Paused)
					Stop(a);
				if (a.Finishing || a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
					Destroy(a);
			}
		}

		static void Launch(Intent intent) {
			var previous = CurrentActivity;
			if (previous != null)
				Pause(previous);
			var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
			activity.Intent = intent;
			lock (stack)
				stack.Add(activity);
			Log("start " + intent.ComponentType.Name);
			activity.PerformCreate(null);
			activity.State = LifeState.Created;
			activity.FragmentsCreate();
			if (activity.Finishing)
				return;
			Start(activity);
			activity.PerformPostCreate(null);
			Resume(activity);
			BuildMenu(activity);
		}

		static void Start(Activity a) {
			a.PerformStart();
			a.State = LifeState.Started;
		}

		static void Resume(Activity a) {
			a.PerformResume();
			a.State = LifeState.Resumed;
			a.FragmentsResume();
		}

		static void Pause(Activity a) {
			a.FragmentsPause();
			a.PerformPause();
			a.State = LifeState.Paused;
		}

		static void Stop(Activity a) {
			a.PerformStop();
			a.State = LifeState.Stopped;
		}

		static void Destroy(Activity a) {
			if (a.State == LifeState.Resumed)
				Pause(a);
			if (a.State == LifeState.Started || a.State == LifeState.Paused)
				Stop(a);
			Log("destroy " + a.GetType().Name);
			a.FragmentsDestroy();
			a.PerformDestroy();
			a.State = LifeState.Destroyed;
			foreach (var dialog in Dialogs.Where(d => d.Context == a))
				dialog.Dismiss();
			lock (stack)
				stack.Remove(a);
		}

		internal static void Callbacks(Action<Application.IActivityLifecycleCallbacks> call) => Application?.Callbacks.ToList().ForEach(call);

		internal static void BuildMenu(Activity a) {
			a.OptionsMenu.Clear();
			a.OnCreateOptionsMenu(a.OptionsMenu);
			a.FragmentsCreateMenu(a.OptionsMenu);
		}
	}
}
