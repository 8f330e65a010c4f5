/*
 * Extends TierDokumentationBase; BsDatum and Id_Bulle are non-nullable here, while TierBs keeps
 * Id_Bulle nullable.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierBsDokumentation : TierDokumentationBase
	{ 
		public DateTime BsDatum { get; set; }
		public int Id_Bulle { get; set; }
		public int? Id_Bez_BsCode { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_Kom { get; set; }
	}
}
