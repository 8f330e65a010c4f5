/*
 * Cross-platform app object, created by BrilaviaApp, whose base receives issue tracking built from
 * per-platform keys.
 */
using ManagementBase;

namespace Brilavia
{
    public class ZALDETORBrilaviaApp : SharedBrilaviaApp
    {
        public ZALDETORBrilaviaApp() : base(SharedManagementApp.CreateIssueTracking("ios=00000000-0000-0000-0000-000000000000;android=00000000-0000-0000-0000-000000000000", inHouseKey: null, debugKey: null, true))
        {
        }
    }
}
