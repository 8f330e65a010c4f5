/*
 * Publisher whose every attempt reports failure without sending anything, leaving items
 * unpublished.
 */
using System.Threading.Tasks;

namespace ManagementBase.Backends
{
    public class FailingContentPublisher : ContentPublisher
    {
        public FailingContentPublisher() : base(new ConnectionInformation())
        {
        }

        protected override async Task<bool> Publish(IPublishableItem item)
        {
            return false;
        }
    }
}
