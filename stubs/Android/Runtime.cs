// Stand-in for the Android platform (Mono.Android): Android.Runtime, the framework Manifest and Resource constants,
// and one placeholder type for each namespace the app only imports.
using System;

namespace Android.Runtime {
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public class RaiseThrowableEventArgs : EventArgs {
		public RaiseThrowableEventArgs(Exception e) { Exception = e; }
		public Exception Exception { get; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment {
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
		internal static void Raise(Exception e) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
	}

	public static class ResourceIdManager {
		/// <summary>
		/// Does nothing in this stub; in Mono.Android it rewrites the resource id constants of
		/// referenced libraries' Resource classes to the app's values.
		/// </summary>
		public static void UpdateIdValues() { }
	}
}

namespace Android {
	public sealed class Manifest {
		public sealed class Permission {
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}

	public sealed class Resource {
		public sealed class Id {
			public const int Content = 0x01020002;
			public const int Home = 0x0102002c;
		}

		public sealed class Animation {
			public const int FadeIn = 0x010a0000;
			public const int FadeOut = 0x010a0001;
		}
	}
}

namespace Android.Animation { class Placeholder { } }
namespace Android.Hardware { class Placeholder { } }
namespace Android.Graphics.Drawables { class Placeholder { } }
namespace Android.Graphics.Drawables.Shapes { class Placeholder { } }
namespace AndroidX.Core.App { class Placeholder { } }
namespace AndroidX.Core.Util { class Placeholder { } }
namespace AndroidX.RecyclerView.Widget { class Placeholder { } }
