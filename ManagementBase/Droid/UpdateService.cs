/*
 * Started service with no work of its own: it returns NotSticky, so Android does not recreate it
 * after killing the process, and it refuses binding by returning null.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace ManagementBase.Droid
{
    [Service]
    public class UpdateService : Service
    {
        [return: global::Android.Runtime.GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [global::Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
        {
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}
