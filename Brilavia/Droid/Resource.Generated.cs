/*
 * Adds two Brilavia drawable ids to the partial Resource class, with warning 1591 off.
 */
#pragma warning disable 1591

namespace Brilavia.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int pelrenia_logo = 0x7f020201;
			public const int pelrenia_schriftzug = 0x7f020202;
		}
	}
}
#pragma warning restore 1591
