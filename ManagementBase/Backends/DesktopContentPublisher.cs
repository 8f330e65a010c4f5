/*
 * Publishes an item by uploading its content, tagged with its content type, through a dispatcher
 * client aimed at the remote software. A completed upload marks the item published and returns
 * true. Any exception is written to the console and yields false.
 */
using System;
using System.Threading.Tasks;
using BraroNia.Network;
using ManagementBase;

namespace ManagementBase.Backends
{
    public class DesktopContentPublisher : ContentPublisher
    {
        private DispatcherUser dispatcher = new DispatcherUser(DispatcherUser.Target.RemoteSoftware);

        public DesktopContentPublisher(ConnectionInformation connectionInformation) : base(connectionInformation)
        {
            
        }

        public DispatcherClient Client { get => dispatcher.Client; set => dispatcher.Client = value; }

        protected override async Task<bool> Publish(IPublishableItem item)
        {
            try
            {
                await Client.UploadStringAsync(item.ContentType, item.Content);
                item.IsPublished = true;

                return true;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }
    }
}
