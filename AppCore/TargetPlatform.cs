/*
 * The two platforms the app builds for: Android and iOS.
 */
namespace AppCore
{
	public enum TargetPlatform
	{
		Android,
		iOS,
	}
}
