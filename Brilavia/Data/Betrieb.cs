/*
 * Extends ManagementBase.Data.Betrieb with five strings; the base is written fully qualified
 * because inside this namespace the bare name Betrieb would bind to this class itself.
 */
namespace Brilavia.Data
{
	public class Betrieb : ManagementBase.Data.Betrieb
	{ 
		public string Kuerzel { get; set; }
		public string EuNr { get; set; }
		public string ALFNr { get; set; }
		public string LKVNr { get; set; }
		public string AE { get; set; }
	}
}
