/*
 * Ends the whole app process as soon as the system locale changes, so the app next runs in a new
 * process.
 */
using AppCore;
using Android.App;
using Android.Content;
using Android.OS;

namespace ManagementBase.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { Intent.ActionLocaleChanged})]
    public class LocaleChangedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Report.UIFlow(this, $"Locale changed detected => Exit");
            Process.KillProcess(Process.MyPid());
        }
    }
}
