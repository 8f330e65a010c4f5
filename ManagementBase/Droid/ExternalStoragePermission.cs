/*
 * Asks Android for write access to external storage and turns the callback-based permission flow
 * into an awaitable bool. Request stores a completion source in a static field and sends the
 * system request. The hosting activity must forward its permission result to
 * OnRequestPermissionsResult, which completes that source with the outcome.
 */
using System;
using System.Threading.Tasks;
using AppCore;
using Android.Content.PM;
using Android.OS;

namespace ManagementBase.Droid
{
    public class ExternalStoragePermission
    {
        const int requestCode = 2;
        const string permission = "android.permission.WRITE_EXTERNAL_STORAGE";
        static TaskCompletionSource<bool> permissionRequestCompletion;

        public static async Task<bool> Request()
        {
            // Before API level 23 (M), permissions are granted at install time, so there is
            // nothing to ask.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true;

            if (SharedApp.Context.CheckSelfPermission(permission) == Permission.Granted)
                return true;

            if (SharedApp.CurrentActivity.ShouldShowRequestPermissionRationale(permission))
                await SharedApp.Screen.ShowAlertMessage(Translate.ZugriffAufSpeicherTitle, Translate.StorageRationale).Confirmed();

            permissionRequestCompletion = new TaskCompletionSource<bool>();
            SharedApp.CurrentActivity.RequestPermissions(new [] { permission }, requestCode);

            return await permissionRequestCompletion.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (ExternalStoragePermission.requestCode != requestCode)
                return;

            // Only one permission is requested, so only the first result entry is checked; an
            // empty result array counts as denied.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                permissionRequestCompletion.SetResult(true);
            else
                permissionRequestCompletion.SetResult(false);
        }
    }
}
