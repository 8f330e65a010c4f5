/*
 * Reads the client's data queue, keeps only entries for one content id, and downloads those
 * entries by checksum and content id. Each entry is then reported back as synchronized. Callers
 * fetch the queue first, which is sorted oldest first, and pass it or its elements to the download
 * and confirm methods.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BraroNia.Network;

namespace ManagementBase
{
    public class ContentFetcher : DispatcherUser
    {
        #region Constructor

        public readonly string ContentId;

        public ContentFetcher(string contentId) : base(DispatcherUser.Target.Myself)
        {
            ContentId = contentId;
        }

        #endregion
        #region Public

        public async Task<List<DataQueueElement>> GetDataQueueAsync()
        {
            // Sorting ascending by Created puts the oldest entry first, and ConfigureAwait(false)
            // lets the filtering run off the caller's context.
            return (await Client.ReceiveDataQueueAsync().ConfigureAwait(false)).Where(e => e.ContentId == ContentId).OrderBy(e => e.Created).ToList();
        }

        /// <summary>
        /// First throws InvalidOperationException on an empty list, so callers must check the count
        /// before calling.
        /// </summary>
        public async Task<string> DownloadFirstAsync(List<DataQueueElement> dataQueue)
        {
            var first = dataQueue.First();
            return await Client.DownloadStringAsync(first.ChecksumMD5, first.ContentId);
        }

        public async Task ConfirmFirstAsync(List<DataQueueElement> dataQueue)
        {
            var first = dataQueue.First();
            await Client.SendStatusAsync(first.ChecksumMD5, first.ContentId, ContentStatus.Synchronized);
        }

        /// <summary>
        /// The entry is confirmed only after its download succeeds. If the download throws, the
        /// entry stays unconfirmed.
        /// </summary>
        public async Task<string> DownloadAndConfirmAsync(DataQueueElement element)
        {
            var content = await Client.DownloadStringAsync(element.ChecksumMD5, element.ContentId);
            await Client.SendStatusAsync(element.ChecksumMD5, element.ContentId, ContentStatus.Synchronized);
            return content;
        }

        /// <summary>
        /// Confirms entries one at a time in list order. If one status call throws, the entries
        /// after it stay unconfirmed.
        /// </summary>
        public async Task ConfirmAsync(List<DataQueueElement> dataQueue)
        {
            foreach (var item in dataQueue)
            {
                await Client.SendStatusAsync(item.ChecksumMD5, item.ContentId, ContentStatus.Synchronized);
            }
        }

        #endregion
    }
}
