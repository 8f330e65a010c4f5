/*
 * Extends TierDokumentationBase with a Beh entry and its TierBehMedikation list; Id_Beh and Datum
 * are non-nullable, the Id_Bez_ fields and Dosis optional, and Medikamente starts null.
 */
using System;
using System.Collections.Generic;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierBehDokumentation : TierDokumentationBase
	{
		public int Id_Beh { get; set; }
		public DateTime Datum { get; set; }
		public int? Id_Bez_Beh { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
		public double? Dosis { get; set; }
		public bool Lok_vl { get; set; }
		public bool Lok_vr { get; set; }
		public bool Lok_hr { get; set; }
		public bool Lok_hl { get; set; }

		public List<TierBehMedikation> Medikamente { get; set; }
	}
}
