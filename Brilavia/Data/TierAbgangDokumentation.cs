/*
 * Extends TierDokumentationBase with the fields of an Abgang entry; AbgDatum, Id_Bez_AbgArt and
 * Id_Abnehmer are non-nullable, so when unset they read as DateTime.MinValue or 0 rather than
 * null.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierAbgangDokumentation : TierDokumentationBase
	{ 
		public DateTime AbgDatum { get; set; }
		public int Id_Bez_AbgArt { get; set; }
		public int Id_Abnehmer { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
		public int? Id_Spedition { get; set; }
		public int? Id_Bez_Grund { get; set; }
		public string KfzKennzeichen { get; set; }
		public double? Gewicht { get; set; }
		public int? Id_Bez_MwSt { get; set; }
		public int? Id_Bez_VermarktF { get; set; }
	}
}
