// Stand-in for the Android platform (Mono.Android): Android.OS, Android.Util, Android.Net, Android.Media,
// Android.Locations and Android.Webkit.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.StandIn;

namespace Android.OS {
	public interface IParcelable { }
	public interface IBinder { }
	class Binder : Java.Lang.Object, IBinder { }

	public class Bundle : Java.Lang.Object {
		internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
		public void PutInt(string key, int value) => Map[key] = value;
		public void PutString(string key, string value) => Map[key] = value;
		public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
		public bool ContainsKey(string key) => Map.ContainsKey(key);
	}

	public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

	public static class Build {
		public static class VERSION {
			/// <summary>
			/// Fixed at API level 33 in this stub, whereas Android reports the device's own level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
		}
	}

	public sealed class Looper : Java.Lang.Object {
		/// <summary>
		/// Its thread is null here, while Android's main looper holds the main thread.
		/// </summary>
		internal static Looper Main = new Looper(null);
		internal Looper(Java.Lang.Thread thread) { Thread = thread; }
		public static Looper MainLooper => Main;
		public Java.Lang.Thread Thread { get; }
	}

	public static class Process {
		public static int MyPid() => System.Environment.ProcessId;
		/// <summary>
		/// Only logs in this stub; Android ends the process.
		/// </summary>
		public static void KillProcess(int pid) => Emulator.Log("KillProcess(" + pid + ") ignored");
	}

	public class PowerManager : Java.Lang.Object {
		public bool IsScreenOn => true;
	}

	public static class Environment {
		public const string MediaMounted = "mounted";
		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Emulator.Folder("external"));
		public static string ExternalStorageState => MediaMounted;
	}

	public static class Debug { }
}

namespace Android.Util {
	public interface IAttributeSet {
		int AttributeCount { get; }
		string GetAttributeValue(string namespaceUri, string name);
	}

	public class DisplayMetrics : Java.Lang.Object {
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 3f;
		public float ScaledDensity { get; set; } = 3f;
		public float Xdpi { get; set; } = 420f;
		public float Ydpi { get; set; } = 420f;
		public int DensityDpi { get; set; } = 480;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public class TypedValue : Java.Lang.Object {
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) {
			switch (unit) {
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			default: return value;
			}
		}
	}
}

namespace Android.Net {
	public class Uri : Java.Lang.Object, Android.OS.IParcelable {
		readonly string text;
		Uri(string text) { this.text = text; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
		public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
		public override string ToString() => text;
	}
}

namespace Android.Media {
	public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
	public enum Tone { CdmaAbbrAlert = 97 }

	public class ToneGenerator : Java.Lang.Object {
		public ToneGenerator(Stream streamType, int volume) { }
		/// <summary>
		/// Only logs the tone and reports success; Android plays it.
		/// </summary>
		public bool StartTone(Tone toneType) { Emulator.Log("tone " + toneType); return true; }
	}
}

namespace Android.Locations {
	public class Location : Java.Lang.Object {
		public Location(string provider) { Provider = provider; }
		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class LocationManager : Java.Lang.Object {
		public const string GpsProvider = "gps";
		/// <summary>
		/// Every provider reads as enabled here, whereas Android reports the device's setting.
		/// </summary>
		public bool IsProviderEnabled(string provider) => true;
	}
}

namespace Android.Webkit {
	using Android.Util;
	using Android.Views;

	/// Keeps the HTML (LoadDataWithBaseURL) or URL (LoadUrl) it was given; nothing is rendered.
	public class WebView : View {
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public string Url { get; private set; }
		public string Data { get; private set; }
		public string BaseUrl { get; private set; }
		public void ClearCache(bool includeDiskFiles) { }
		public void Destroy() { }
		public void LoadUrl(string url) { Url = url; Data = null; }
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) {
			BaseUrl = baseUrl; Data = data; Url = historyUrl;
		}
	}
}
