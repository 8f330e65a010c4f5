/*
 * One queued content entry, deserialized from the dispatcher's queue JSON and grouped by
 * ReceiverId in DispatcherClient.
 */
using System;
using Newtonsoft.Json;

namespace BraroNia.Network
{
    public struct DataQueueElement
    {
        public Guid SenderId { get; set; }
        
        
        public Guid ReceiverId { get; set; }


        /// <summary>
        /// Read from and written to the JSON key md5 rather than the property name.
        /// </summary>
        [JsonProperty(PropertyName = "md5")]
        public string ChecksumMD5 { get; set; }
        
        
        public string ContentId { get; set; }


        public string Identifier { get; set; }


        public long Created { get; set; }


        public long Priority { get; set; }
     

        public override string ToString()
        {
            return GetType().Name + "  " + JsonConvert.SerializeObject(this);
        }
    }
}
