/*
 * Four flags showing how far each side has paired and committed, returned by the commit and status
 * calls.
 */
using Newtonsoft.Json;

namespace BraroNia.Network
{
    public class PairingStatus
    {
        public bool PairedByInitiator { get; set; }
        public bool PairedByInitiand { get; set; }
        public bool CommittedByInitiator { get; set; }
        public bool CommittedByInitiand { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
