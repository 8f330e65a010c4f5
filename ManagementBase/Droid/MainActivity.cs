using Android.Runtime;
using Android.Content.PM;

namespace ManagementBase.Droid
{
    /// <summary>
    /// AppCore's main screen; permission results go on to the storage permission request as well.
    /// </summary>
    public class MainActivity : AppCore.Droid.MainActivity
    {
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ExternalStoragePermission.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
