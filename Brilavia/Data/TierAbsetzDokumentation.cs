/*
 * Extends TierDokumentationBase; only AbsetzDatum is non-nullable and reads DateTime.MinValue when
 * unset, while weight, KalbOM and the Id_Bez_ fields may be null.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierAbsetzDokumentation : TierDokumentationBase
	{ 
		public DateTime AbsetzDatum { get; set; }
		public double? AbsetzGew { get; set; }
		public string KalbOM { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
		public int? Id_Bez_Fg { get; set; }
		public int? Id_Bez_Hg { get; set; }
	}
}
