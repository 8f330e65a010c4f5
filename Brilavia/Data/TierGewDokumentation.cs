/*
 * Extends TierDokumentationBase with a non-nullable WiegeDatum and Massekg, unlike TierGew, whose
 * date and Masse may be null.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierGewDokumentation : TierDokumentationBase
	{ 
		public DateTime WiegeDatum { get; set; }
		public double Massekg { get; set; }
		public double? Bonitur { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
	}
}
