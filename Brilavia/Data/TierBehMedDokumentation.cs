/*
 * Extends TierDokumentationBase with the same properties as TierBehMedikation; MedDatum,
 * Id_Bez_Med, Id_Bez_Tech, Id_Bez_VerabForm and Dosis are non-nullable, so when unset they read as
 * DateTime.MinValue or 0.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierBehMedDokumentation : TierDokumentationBase
	{ 
		public DateTime MedDatum { get; set; }
		public int Id_Bez_Med { get; set; }
		public int Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
		public bool Lok_vl { get; set; }
		public bool Lok_vr { get; set; }
		public bool Lok_hr { get; set; }
		public bool Lok_hl { get; set; }
		public int Id_Bez_VerabForm { get; set; }
		public int? StopTgFleisch { get; set; }
		public int? StopTgMilch { get; set; }
		public double Dosis { get; set; }
		public string BelegNr { get; set; }
		public string Charge { get; set; }

	}
}
