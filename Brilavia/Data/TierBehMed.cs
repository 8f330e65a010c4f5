/*
 * Record keyed by Id_Med, Id_Tier and Id_Beh with nullable date, cost, dose and stop dates; Storno
 * is a nullable char here, while TierBeh.Storno is a bool.
 */
using System;

namespace Brilavia.Data
{
	public class TierBehMed
	{ 
		public int Id_Med { get; set; }
		public int Id_Tier { get; set; }
		public int Id_Beh { get; set; }
		public int? Id_Bez_Med { get; set; }
		public DateTime? Datum { get; set; }
		public char? Storno { get; set; }
		public string BelegNr { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public double? Kosten { get; set; }
		public double? Dosis { get; set; }
		public int? Id_Bez_VerabForm { get; set; }
		public DateTime? StopDatumFleisch { get; set; }
		public DateTime? StopDatumMilch { get; set; }

	}

}
