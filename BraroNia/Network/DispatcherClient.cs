/*
 * Wraps the dispatcher's versioned REST API for content transfer, per-device content status, data
 * queues and device pairing. Every call builds a path under the base address and API version with
 * CreateUri, then sends it through a fresh HttpClient from CreateClient, carrying the shared
 * credentials and optional timeout. JSON replies are turned into objects through the string
 * extensions. Content calls rely on DeviceIds being set, since they use DeviceId or the
 * slash-joined id list; clients made by CreateForPairing have no device ids and are meant for the
 * pairing calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BraroNia.Network
{
    public partial class DispatcherClient
    {
        /// <summary>
        /// Second path segment of every request, placed right after the base address.
        /// </summary>
        private const string apiVersion = "v001";

        public readonly string DispatcherBaseAddress;
        public readonly NetworkCredential Credentials;
        public readonly string Channel;
        public readonly Guid[] DeviceIds;
        /// <summary>
        /// Milliseconds; when null, HttpClient keeps its own default.
        /// </summary>
        public int? Timeout;

        private DispatcherClient( string dispatcherBaseAddress, NetworkCredential credentials, string channel, Guid[] deviceIds)
        {
            // Trailing slashes are trimmed so CreateUri's "/" join does not produce "//" after the
            // host part.
            DispatcherBaseAddress = dispatcherBaseAddress.TrimEnd('/');
            Credentials = credentials;
            Channel = channel;
            DeviceIds = deviceIds;
        }

        /// <summary>
        /// The accessing device id, as a string, becomes the Basic auth user name.
        /// </summary>
        public DispatcherClient(string dispatcherBaseAddress, Guid accessingDeviceId, string password, string channel, Guid[] targetDeviceIds = null)
            : this(dispatcherBaseAddress, new NetworkCredential(accessingDeviceId.ToString(), password), channel, targetDeviceIds)
        {
        }

        /// <summary>
        /// This overload is the only constructor path that rejects an empty device list.
        /// </summary>
        public static DispatcherClient CreateForContent(string dispatcherBaseAddress, NetworkCredential credentials, string channel, Guid[] deviceIds)
        {
            if (deviceIds.Length < 1)
            {
                throw new ApplicationException("DispatcherClient: At least on DeviceId is required.");
            }
            return new DispatcherClient(dispatcherBaseAddress, credentials, channel, deviceIds);
        }

        public static DispatcherClient CreateForContent(string dispatcherBaseAddress, NetworkCredential credentials, String channel, Guid deviceId)
        {
            return new DispatcherClient(dispatcherBaseAddress, credentials, channel, new[] {deviceId});
        }

        public static DispatcherClient CreateForPairing(string dispatcherBaseAddress, NetworkCredential credentials, string channel)
        {
            return new DispatcherClient(dispatcherBaseAddress, credentials, channel, null);
        }

        /// <summary>
        /// Index 0 means the client needs at least one device id; this is the id used by
        /// single-device calls.
        /// </summary>
        public Guid DeviceId
        {
            get
            {
                return DeviceIds[0];
            }
        }

        /// <summary>
        /// The MD5 of the content goes into the URL and the target ids are appended as extra
        /// segments; the content is posted as multipart fields contentId and content.
        /// </summary>
        public void UploadString(string contentId, string content)
        {
            var md5 = MD5ChecksumForStringContent(content);

            var address = CreateUri("content/upload", Channel, md5, SlashSeparatedDeviceIds);
            var args = new Dictionary<string, string> { { "contentId", contentId }, { "content", content } };
            CreateClient(address).Post(args);
        }

        public string DownloadString(string md5, string contentId)
        {
            var address = CreateUri("content/download", Channel, md5, contentId, DeviceId);
            return CreateClient(address).Get();
        }

        /// <summary>
        /// Picks this client's own entry out of the full status map; an absent entry means the
        /// server reported nothing for DeviceId.
        /// </summary>
        public ContentStatus ReceiveStatus(string md5, string contentId)
        {
            var statuses = ReceiveAllStatus(md5, contentId);
            if (!statuses.ContainsKey(DeviceId)) throw new ApplicationException(string.Format("ReceiveStatus called for nonexistent content."));
            return statuses[DeviceId];
        }

        /// <summary>
        /// If the server lists a device twice, SortByDeviceId keeps the last status.
        /// </summary>
        public Dictionary<Guid, ContentStatus> ReceiveAllStatus(string md5, string contentId)
        {
            var address = CreateUri("content/status", Channel, md5, contentId, SlashSeparatedDeviceIds);
            var json = CreateClient(address).Get();
            var statusList = json.JsonConvertTo<List<ContentStatusWrapper>>();
            return SortByDeviceId(statusList);
        }

        /// <summary>
        /// Sends one status for every configured device in a single PUT; the camelCase body looks
        /// like {"list":[{"deviceId":"…","status":2}]}, since enums serialize as numbers.
        /// </summary>
        public void SendStatus(string md5, string contentId, ContentStatus status)
        {
            var address = CreateUri("content/status", Channel, md5, contentId);
            var wrapperList = new ContentStatusWrapperList(DeviceIds.Select(id => new ContentStatusWrapper(id, status)).ToList());
            var json = ToJson(wrapperList);
            CreateClient(address).Put("application/json", json);
        }

        public List<DataQueueElement> ReceiveDataQueue()
        {
            // The key is always present, because SortForConfiguredDevices seeds an entry for every
            // DeviceIds member and DeviceId is DeviceIds[0].
            return ReceiveAllDataQueues()[DeviceId];
        }

        public Dictionary<Guid, List<DataQueueElement>> ReceiveAllDataQueues()
        {
            var address = CreateUri("content/queue", Channel, SlashSeparatedDeviceIds);
            var json = CreateClient(address).Get();
            var interleavedQueue = json.JsonConvertTo<List<DataQueueElement>>();
            return SortForConfiguredDevices(interleavedQueue);
        }

        /// <summary>
        /// The license key is added as a query string only when given; the reply body must parse as
        /// a Guid.
        /// </summary>
        public Guid ReceiveInitialPairingDevice(string licenseKey = null)
        {
            var address = CreateUri("pairing/init/device");
            if (licenseKey != null) address += string.Format("?licenseKey={0}", licenseKey);
            var json = CreateClient(address).Get();
            return json.ToGuid();
        }

        public void UpdatePairingDevice(Guid deviceId, string licenseKey)
        {
            var address = CreateUri("pairing/update", deviceId);
            CreateClient(address).Put("application/json", licenseKey);
        }

        /// <summary>
        /// The reply body is parsed as a plain integer.
        /// </summary>
        public int RequestTAN(Guid initiatorDeviceId)
        {
            var address = CreateUri("pairing/tan", Channel, initiatorDeviceId);
            var json = CreateClient(address).Get();
            return json.ToInt32();
        }

        /// <summary>
        /// isInitiator becomes the path segment True or False through object formatting.
        /// </summary>
        public Pairing RequestPairing(int tan, bool isInitiator)
        {
            var address = CreateUri("pairing/request", Channel, tan, isInitiator);
            var json = CreateClient(address).Get();
            return json.JsonConvertTo<Pairing>();
        }

        public PairingStatus CommitPairing(int tan, bool isInitiator)
        {
            var address = CreateUri("pairing/commit", Channel, tan, isInitiator);
            var json = CreateClient(address).Get();
            return json.JsonConvertTo<PairingStatus>();
        }

        public PairingStatus ReceivePairingStatus(int tan, bool isInitiator)
        {
            var address = CreateUri("pairing/status", Channel, tan, isInitiator);
            var json = CreateClient(address).Get();
            return json.JsonConvertTo<PairingStatus>();
        }

        /// <summary>
        /// Produces 32 uppercase hex characters, from the 16-byte hash that GetMD5ChecksumHex
        /// writes as lowercase.
        /// </summary>
        public static string MD5ChecksumForStringContent(string content)
        {
            return content.GetMD5ChecksumHex().ToUpper();
        }

        /// <summary>
        /// Joins segments with "/", e.g. CreateUri("pairing/tan", "ch", id) gives base +
        /// "/v001/pairing/tan/ch/" + id; each object is formatted with ToString.
        /// </summary>
        private string CreateUri(params object[] args)
        {
            return string.Join("/", DispatcherBaseAddress, apiVersion, string.Join("/", args));
        }

        /// <summary>
        /// Virtual so a subclass can swap the transport; the client timeout is overridden only when
        /// Timeout has a value.
        /// </summary>
        protected virtual HttpClient CreateClient(string uri)
        {
            var client =  new HttpClient(uri) { Credentials = Credentials };
            if (Timeout.HasValue)
            {
                client.Timeout = Timeout.Value;
            }
            return client;
        }

        /// <summary>
        /// camelCase names are used only for outgoing JSON; incoming JSON uses Newtonsoft defaults.
        /// </summary>
        private static string ToJson(object value)
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() };
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);
        }

        private string SlashSeparatedDeviceIds
        {
            get
            {
                // Two ids give "id1/id2", which is appended as separate path segments.
                return string.Join("/", DeviceIds.Select(id => id.ToString()).ToList());
            }
        }

        /// <summary>
        /// Seeds an empty list for each configured device so devices without entries still appear;
        /// an element whose ReceiverId is not configured makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Guid, List<DataQueueElement>> SortForConfiguredDevices(List<DataQueueElement> interleavedDataQueues)
        {
            var dict = new Dictionary<Guid, List<DataQueueElement>>();
            DeviceIds.ToList().ForEach(id => dict.Add(id, new List<DataQueueElement>()));
            interleavedDataQueues.ForEach(e => dict[e.ReceiverId].Add(e));
            return dict;
        }
  
        private Dictionary<Guid, ContentStatus> SortByDeviceId(List<ContentStatusWrapper> contentStatus)
        {
            var dict = new Dictionary<Guid, ContentStatus>();
            contentStatus.ForEach(s => dict[s.DeviceId] = s.Status);
            return dict;
        }
    }
}
