/*
 * Adds the nested DTOs used for status JSON, plus Task-returning versions of the public
 * DispatcherClient calls. Each async method runs its blocking counterpart on a thread-pool thread
 * through Task.Run, so every call still holds a pool thread for the whole HTTP exchange.
 * ConfigureAwait(false) lets the continuation resume without the caller's synchronization context.
 * Exceptions thrown by the synchronous method surface when the returned task is awaited.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraroNia.Network
{
    public partial class DispatcherClient
    {
        #region ContentStatusWrapperList
        /// <summary>
        /// Request body for SendStatus; after camelCase serialization the List property becomes the
        /// JSON key list.
        /// </summary>
        public class ContentStatusWrapperList
        {
            public ContentStatusWrapperList(List<ContentStatusWrapper> list)
            {
                List = list;
            }

            public List<ContentStatusWrapper> List { get; set; }
        }
        #endregion
        #region ContentStatusWrapper
        /// <summary>
        /// One device's status entry; the status endpoints deserialize it and SendStatus serializes
        /// it.
        /// </summary>
        public class ContentStatusWrapper
        {
            /// <summary>
            /// The parameterless constructor lets Newtonsoft create instances when reading status
            /// lists.
            /// </summary>
            public ContentStatusWrapper()
            {
            }

            public ContentStatusWrapper(Guid deviceId, ContentStatus status)
            {
                DeviceId = deviceId;
                Status = status;
            }

            public Guid DeviceId { get; set; }
            public ContentStatus Status { get; set; }
            public override string ToString()
            {
                return GetType().Name + "  " + Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
        }
        #endregion

        #region DownloadStringAsync
        public async Task<String> DownloadStringAsync(string md5,string contentId)
        {
            return await Task.Run(()=>DownloadString( md5, contentId)).ConfigureAwait(false);
        }
        #endregion
        #region UploadStringAsync
        public async Task UploadStringAsync(string contentId, string content)
        {
            await Task.Run(()=> UploadString(contentId,content)).ConfigureAwait(false);
        }
        #endregion
        #region ReceiveStatusAsync
        public async Task<ContentStatus> ReceiveStatusAsync(string md5, string contentId)
        {
            return await Task.Run(()=> ReceiveStatus(md5,contentId)).ConfigureAwait(false);
        }
        #endregion
        #region ReceiveAllStatusAsync
        public async Task<Dictionary<Guid, BraroNia.Network.ContentStatus>> ReceiveAllStatusAsync(string md5, string contentId)
        {
            return await Task.Run(()=> ReceiveAllStatus(md5,contentId)).ConfigureAwait(false);
        }
        #endregion
        #region SendStatusAsync
        public async Task SendStatusAsync(string md5, string contentId, ContentStatus status)
        {
            await Task.Run(()=> SendStatus(md5,contentId,status)).ConfigureAwait(false);
        }
        #endregion
        #region ReceiveDataQueueAsync
        public async Task<List<DataQueueElement>> ReceiveDataQueueAsync()
        {
            // Shares ReceiveDataQueue's requirement that the client has at least one device id.
            return await Task.Run(()=> ReceiveDataQueue()).ConfigureAwait(false);
        }
        #endregion
        #region ReceiveAllDataQueuesAsync

        public async Task<Dictionary<Guid, List<DataQueueElement>>> ReceiveAllDataQueuesAsync()
        {
            return await Task.Run(()=>ReceiveAllDataQueues()).ConfigureAwait(false);
        }
        #endregion
        #region RequestTANAsync

        public async Task<int> RequestTANAsync(Guid initiatorDeviceId)
        {
            return await Task.Run(()=>RequestTAN(initiatorDeviceId)).ConfigureAwait(false);
        }
        #endregion
        #region RequestPairingAsync

        /// <summary>
        /// Blocking network work stays on the pool thread; only the result is awaited.
        /// </summary>
        public async Task<Pairing> RequestPairingAsync(int tan, bool isInitiator)
        {
            return await Task.Run(()=>RequestPairing( tan, isInitiator)).ConfigureAwait(false);
        }
        #endregion
        #region CommitPairingAsync

        public async Task<PairingStatus> CommitPairingAsync(int tan, bool isInitiator)
        {
            return await Task.Run( ()=>CommitPairing( tan, isInitiator)).ConfigureAwait(false);
        }
        #endregion
        #region ReceivePairingStatusAsync

        public async Task<PairingStatus> ReceivePairingStatusAsync(int tan, bool isInitiator)
        {
            return await Task.Run(()=>ReceivePairingStatus(tan,isInitiator)).ConfigureAwait(false);
        }
        #endregion
    }
}
