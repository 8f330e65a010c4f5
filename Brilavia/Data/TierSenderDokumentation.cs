/*
 * Extends TierDokumentationBase; Id_Bez_ProzessComputer is non-nullable here but nullable in
 * TierSender.
 */
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierSenderDokumentation : TierDokumentationBase
	{ 
		public string Sender { get; set; }
		public int Id_Bez_ProzessComputer { get; set; }

	}
}
