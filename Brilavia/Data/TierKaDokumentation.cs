/*
 * Extends TierDokumentationBase with KaDatum, two non-nullable Id_Bez_ fields that read 0 when
 * unset, three optional ones, and a TierKaKalbDokumentation list that starts null.
 */
using System;
using System.Collections.Generic;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierKaDokumentation : TierDokumentationBase
	{ 
		public DateTime KaDatum { get; set; }
		public int Id_Bez_Kalb_Verbleib { get; set; }
		public int Id_Bez_Verlauf { get; set; }
		public int? Id_Bez_Geburtstyp { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }

		public List<TierKaKalbDokumentation> Kaelber { get; set; }
	}
}
