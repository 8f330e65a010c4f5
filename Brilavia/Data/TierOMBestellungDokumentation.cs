/*
 * Extends TierDokumentationBase with BestellDatum, Anzahl and Id_Bez_BestellGrund, none nullable,
 * so an unset Anzahl reads 0.
 */
using System;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class TierOMBestellungDokumentation : TierDokumentationBase
	{ 
		public DateTime BestellDatum { get; set; }
		public int Anzahl { get; set; }
		public int Id_Bez_BestellGrund { get; set; }
	}
}
