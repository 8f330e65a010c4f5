/*
 * Keeps the app's current variant in a static field and raises Changed only when a different value
 * is assigned.
 */
namespace ManagementBase
{
	public static class AppVariant
	{
		public enum Variant { UNKNOWN, ZALDETOR };
    
        static Variant current;

        public static Variant Current {
            get { return current; }
            set { if (current != value) { current = value; Changed (); } } }

        public static bool ZALDETOR { get { return Current == Variant.ZALDETOR; } }

		public static System.Action Changed = () => {};
	}
}
