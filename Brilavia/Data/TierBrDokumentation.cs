/*
 * Extends TierDokumentationBase with a non-nullable BrDatum and two optional Id_Bez_ references.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierBrDokumentation : TierDokumentationBase
	{ 
		public DateTime BrDatum { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
	}
}
