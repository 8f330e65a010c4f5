// Stand-in for Xamarin.Forms.Platform.Android (exists only in the Android build of Xamarin.Forms): Forms.Init installs
// headless platform services whose BeginInvokeOnMainThread posts to the emulator's UI queue.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms {
	public static class Forms {
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Both arguments are ignored in this stub, unlike Xamarin.Forms, which keeps the activity
		/// as the context its Android services use.
		/// </summary>
		public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle) {
			Device.PlatformServices = new HeadlessPlatformServices();
			IsInitialized = true;
		}

		internal static void Reset() => IsInitialized = false;
	}
}

namespace Android.StandIn {
	using Xamarin.Forms;

	class HeadlessPlatformServices : IPlatformServices {
		public bool IsInvokeRequired => !Emulator.IsUiThread;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public void BeginInvokeOnMainThread(Action action) => Emulator.Post(action);
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => GetMD5Hash(input);
		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch {
			NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, _ => 14
		};
		public Color GetNamedColor(string name) => Color.Default;
		public void OpenUriAction(Uri uri) => Emulator.Application.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
		/// <summary>
		/// Throws here, so any Forms animation fails, whereas Xamarin.Forms on Android hands back a
		/// working ticker.
		/// </summary>
		public Ticker CreateTicker() => throw new NotSupportedException("No animations in the stand-in.");
		public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException("Device.StartTimer is not used by the app.");
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("Device.GetStreamAsync is not used by the app.");
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Isolated storage is not used by the app.");
		public void QuitApplication() { }
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
	}
}
