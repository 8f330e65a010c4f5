/*
 * Pairing record deserialized from RequestPairing's JSON reply.
 */
using System;
using Newtonsoft.Json;

namespace BraroNia.Network
{
    public class Pairing
    {
        public int TAN { get; set; }
        public Guid InitiatorId { get; set; }
        public Guid InitiandId { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Read from the JSON key pairingStatus; the other properties use Newtonsoft's default name
        /// matching.
        /// </summary>
        [JsonProperty(PropertyName = "pairingStatus")]
        public PairingStatus Status { get; set; }
    }
}
