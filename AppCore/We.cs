/*
 * Fixed build flags for an Android release app-store build, read as We.Are.Android and the like.
 * The fields are public static and not readonly, so code can change them at run time.
 */
namespace AppCore
{
	public static class We
	{
		public static class Are
		{
			public static bool Debug = false;
			public static bool Release = true;
			public static bool Android = true;
			public static bool iOS = false;
			public static bool Mobile = true;
			public static bool Desktop = false;
			public static bool AppStore = true;
			public static bool AutomaticTest = false;
			public static bool ManualTest = false;
		}
	}
}
