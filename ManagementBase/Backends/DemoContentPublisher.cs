/*
 * Publisher for demo mode that simulates sending: each item waits two seconds, is logged, is
 * marked published and is reported as successful.
 */
using System;
using System.Threading.Tasks;
using AppCore;

namespace ManagementBase.Backends
{
    public class DemoContentPublisher : ContentPublisher
    {
        public DemoContentPublisher () : base (new ConnectionInformation())
        {
        }

        protected override async Task<bool> Publish (IPublishableItem item)
        {
            await Task.Delay (TimeSpan.FromSeconds (2f));
            Report.BusinessLogic (this, "publishing: ", item.Content);
            item.IsPublished = true;
            return true;
        }
    }
}
