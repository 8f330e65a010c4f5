/*
 * Extends TierDokumentationBase; KomDatum, Id_Bez_Kom and Id_Bez_Aktion are non-nullable, and only
 * Id_Bez_Tech is optional.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierKomDokumentation : TierDokumentationBase
	{ 
		public DateTime KomDatum { get; set; }
		public int Id_Bez_Kom { get; set; }
		public int Id_Bez_Aktion { get; set; }
		public int? Id_Bez_Tech { get; set; }

	}
}
