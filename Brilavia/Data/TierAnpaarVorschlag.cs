/*
 * Pairs an int Id_Bulle with an int Nr; both default to 0.
 */
namespace Brilavia.Data
{
	public class TierAnpaarVorschlag
	{ 
		public int Id_Bulle { get; set; }
		public int Nr { get; set; }
	}
}
