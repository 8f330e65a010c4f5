/*
 * Holds Sender, SenderActivity, an Aktiv flag and an optional Id_Bez_ProzessComputer.
 */
namespace Brilavia.Data
{
	public class TierSender
	{ 
		public int? Id_Bez_ProzessComputer { get; set; }
		public string Sender { get; set; }
		public string SenderActivity { get; set; }
		public bool Aktiv { get; set; }
	}
}
