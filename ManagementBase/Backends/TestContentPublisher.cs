/*
 * Publisher that sends nothing: each publish succeeds at once, marks the item published and keeps
 * its content in LastPublishedContent for inspection.
 */
using System.Threading.Tasks;
using AppCore;

namespace ManagementBase.Backends
{
    public class TestContentPublisher : ContentPublisher
    {
        public string LastPublishedContent { get; set; }

        public TestContentPublisher() : base(new ConnectionInformation())
        {
        }

        protected override Task<bool> Publish(IPublishableItem item)
        {
            item.IsPublished = true;
            LastPublishedContent = item.Content;
            return Task.FromResult(true);
        }
    }
}
