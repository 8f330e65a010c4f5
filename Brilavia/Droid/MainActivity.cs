/*
 * Main screen activity that adds only manifest settings to the shared base. It is not the
 * launcher, because SplashActivity opens first.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Brilavia.Droid
{
    [Activity(Label = "Rind",
        MainLauncher = false,
        HardwareAccelerated = true,
        LaunchMode = LaunchMode.SingleTop,
        Theme = "@style/Theme.Pelrenia_theme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : ManagementBase.Droid.MainActivity
    {
    }
}
