/*
 * Record keyed by int Id_Bs; every other field is nullable or a string, so a new instance carries
 * only Id_Bs 0 and nulls, and BsKosten and SpermaKosten are kept as separate doubles.
 */
using System;

namespace Brilavia.Data
{
	public class TierBs
	{ 
		public int Id_Bs { get; set; }
		public DateTime? BsDatum { get; set; }
		public int? BsNr { get; set; }
		public int? Id_Bulle { get; set; }
		public double? BsKosten { get; set; }
		public int? Id_Bez_BsCode { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public int? Id_Bez_SpermaGsl { get; set; }
		public int? Id_Bez_SpermaTyp { get; set; }
		public double? SpermaKosten { get; set; }
		public string SpermaChargenNr { get; set; }
		public int? Pailletten { get; set; }
		public DateTime? DeckEnde { get; set; }
	}
}
