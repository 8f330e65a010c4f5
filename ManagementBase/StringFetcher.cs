/*
 * Downloads every queued entry for one content id, oldest first, and confirms each right after its
 * download. Each downloaded text is passed to ObjectDownloaded. An empty queue returns without
 * raising anything.
 */
using System.Threading.Tasks;
using System;
using PerpetualEngine;

namespace ManagementBase
{
    public class StringFetcher : ManagementDataFetcher.IAdditionalDownloader
    {
        public event Action<string> ObjectDownloaded = (a => { });

        string contentId;
        public StringFetcher(string contentId)
        {
            this.contentId = contentId;
        }

        public async Task DownloadAsync()
        {
            var fetcher = new ContentFetcher(contentId);
            var dataQueue = await fetcher.GetDataQueueAsync();
            if (dataQueue.IsEmpty()) { return; }

            foreach (var item in dataQueue)
            {
                // If a download throws, the loop stops. Entries handled before it stay confirmed,
                // and the rest remain queued.
                var str = await fetcher.DownloadAndConfirmAsync(item);
                ObjectDownloaded(str);
            }
        }
    }
}
