// Stand-in for the Android platform (Mono.Android): Android.Content, Android.Content.PM and Android.Content.Res.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;

namespace Android.Content {
	/// The context of the app: private files below <AppDataDir>/files, assets, resources and manifest data from
	/// Emulator.BaseDirectory, system services and activity/service starts through the emulator.
	public abstract class Context : Java.Lang.Object {
		public const string LocationService = "location";
		public const string InputMethodService = "input_method";
		public const string PowerService = "power";
		public const string NotificationService = "notification";

		internal readonly int Boot = Emulator.Boots;
		public virtual void StartActivity(Intent intent) => Emulator.StartActivity(this, intent);
		public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public virtual void StartService(Intent service) => Emulator.StartService(service);
		public virtual bool StopService(Intent name) => Emulator.StopService(name);

		public virtual Java.IO.File FilesDir => new Java.IO.File(Emulator.Folder("files"));
		string FilePath(string name) => Path.Combine(FilesDir.AbsolutePath, name);
		public virtual Stream OpenFileInput(string name) {
			if (!File.Exists(FilePath(name)))
				throw new Java.IO.FileNotFoundException(FilePath(name) + ": open failed: ENOENT (No such file or directory)");
			return new FileStream(FilePath(name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
		}
		public virtual Stream OpenFileOutput(string name, FileCreationMode mode) =>
			new FileStream(FilePath(name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
		public virtual bool DeleteFile(string name) {
			if (!File.Exists(FilePath(name)))
				return false;
			File.Delete(FilePath(name));
			return true;
		}

		public virtual Java.Lang.Object GetSystemService(string name) => Emulator.SystemService(name);
		public virtual Permission CheckSelfPermission(string permission) =>
			Emulator.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

		public virtual PackageManager PackageManager => PackageManager.Instance;
		public virtual string PackageName => ResourceFiles.Manifest("package");
		public virtual Resources Resources => Resources.Instance;
		public virtual AssetManager Assets => AssetManager.Instance;
		public virtual Context ApplicationContext => (Context)Emulator.Application ?? this;
		public string GetString(int resId) => Resources.GetString(resId);
	}

	public class ContextWrapper : Context { }

	[Flags]
	public enum ActivityFlags { ClearTop = 0x4000000, SingleTop = 0x20000000, NewTask = 0x10000000, ClearTask = 0x8000, NoHistory = 0x40000000 }
	public enum FileCreationMode { Private = 0, Append = 0x8000 }
	public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }

	public class DialogClickEventArgs : EventArgs {
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public interface IDialogInterface {
		void Cancel();
		void Dismiss();
	}

	public class Intent : Java.Lang.Object, IParcelable {
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionLocaleChanged = "android.intent.action.LOCALE_CHANGED";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent() { }
		public Intent(Context packageContext, Type type) { ComponentType = type; }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		/// The activity, service or receiver class this intent names (Android: the component).
		public Type ComponentType { get; set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; set; }
		/// <summary>
		/// Extras is never null in this stub, unlike Android, where the extras of an intent are
		/// null until an extra is put.
		/// </summary>
		public Bundle Extras { get; } = new Bundle();

		public Intent PutExtra(string name, string value) { Extras.Map[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { Extras.Map[name] = value; return this; }
		public Intent PutExtra(string name, int value) { Extras.Map[name] = value; return this; }
		public Intent PutExtra(string name, IParcelable value) { Extras.Map[name] = value; return this; }
		public bool HasExtra(string name) => Extras.Map.ContainsKey(name);
		public Java.Lang.Object GetParcelableExtra(string name) => Extras.Map.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetType(string type) { Type = type; return this; }

		public static Intent CreateChooser(Intent target, string title) =>
			new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

		public override string ToString() => "Intent { " + (Action ?? ComponentType?.FullName) + (Data != null ? " " + Data : "") + (Type != null ? " " + Type : "") + " }";
	}

	public abstract class BroadcastReceiver : Java.Lang.Object {
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute {
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute {
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}
}

namespace Android.Content.PM {
	[Flags]
	public enum ConfigChanges { Locale = 0x4, Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenLayout = 0x100, ScreenSize = 0x400 }
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
	public enum Permission { Denied = -1, Granted = 0 }
	[Flags]
	public enum PackageInfoFlags { Activities = 0x1, MetaData = 0x80 }

	public class PackageInfo : Java.Lang.Object {
		public string PackageName { get; set; }
		public string VersionName { get; set; }
	}

	public class ApplicationInfo : Java.Lang.Object {
		public string PackageName { get; set; }
		public Java.Lang.ICharSequence NonLocalizedLabel { get; set; }
	}

	/// Package data from AndroidManifest.xml of the base folder (package, android:versionName, android:label).
	public class PackageManager : Java.Lang.Object {
		internal static readonly PackageManager Instance = new PackageManager();
		/// <summary>
		/// Any package name gets the versionName from the base folder's manifest, and no exception
		/// is thrown. On Android, a package that is not installed raises NameNotFoundException.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
			new PackageInfo { PackageName = packageName, VersionName = ResourceFiles.Manifest("versionName") };
		/// <summary>
		/// As with GetPackageInfo, the label comes from the base manifest whatever packageName is
		/// given, and an unknown package never throws.
		/// </summary>
		public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
			new ApplicationInfo { PackageName = packageName, NonLocalizedLabel = new CharSequence(ResourceFiles.Manifest("label")) };
		public string GetApplicationLabel(ApplicationInfo info) => info.NonLocalizedLabel?.ToString();
	}
}

namespace Android.Content.Res {
	using Android.Util;

	[Flags]
	public enum ScreenLayout { SizeSmall = 0x1, SizeNormal = 0x2, SizeLarge = 0x3, SizeXlarge = 0x4, SizeMask = 0xF, LongNo = 0x10, LongYes = 0x20 }

	public class Configuration : Java.Lang.Object {
		public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal | ScreenLayout.LongYes;
	}

	/// A phone: 1080x1920 px at density 3, normal screen size; strings and colours from res/values/*.xml.
	public class Resources : Java.Lang.Object {
		internal static readonly Resources Instance = new Resources();
		public Configuration Configuration { get; } = new Configuration();
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
		public string GetString(int id) => ResourceFiles.String(ResourceIds.Name(id));

		public class NotFoundException : Exception {
			public NotFoundException(string message) : base(message) { }
		}
	}

	/// Files of assets/ in the base folder.
	public class AssetManager : Java.Lang.Object {
		internal static readonly AssetManager Instance = new AssetManager();
		public Stream Open(string fileName) {
			var path = Path.Combine(Emulator.BaseDirectory, "assets", fileName);
			if (!File.Exists(path))
				throw new Java.IO.FileNotFoundException(fileName);
			return File.OpenRead(path);
		}
	}
}
