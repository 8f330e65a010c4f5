/*
 * Record with int keys Id_Beh and Id_Tier, nullable date, cost, dose and Id_Bez_ references, and a
 * TierBehMed list that is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class TierBeh
	{
		public int Id_Beh { get; set; }
		public int Id_Tier { get; set; }
		public int? Id_Stop { get; set; }
		public int? Id_Bez_Beh { get; set; }
		public int? Id_Bez_Tech { get; set; }
		public DateTime? Datum { get; set; }
		public double? Kosten { get; set; }
		public double? Dosis { get; set; }
		/// <summary>
		/// The four Lok_ flags are declared here as vr, hr, hl, vl but as vl, vr, hr, hl in
		/// TierBehDokumentation, so copying between the two must match them by name.
		/// </summary>
		public bool Lok_vr { get; set; }
		public bool Lok_hr { get; set; }
		public bool Lok_hl { get; set; }
		public bool Lok_vl { get; set; }
		public int? LfdNr { get; set; }
		public bool Storno { get; set; }
		public int? Flasche { get; set; }
		public string Ergebnis { get; set; }
		/// <summary>
		/// Flasche_ and Ergebnis_ repeat Flasche and Ergebnis once for each Lok_ suffix.
		/// </summary>
		public int? Flasche_vr { get; set; }
		public int? Flasche_hr { get; set; }
		public int? Flasche_hl { get; set; }
		public int? Flasche_vl { get; set; }
		public string Ergebnis_vr { get; set; }
		public string Ergebnis_hr { get; set; }
		public string Ergebnis_hl { get; set; }
		public string Ergebnis_vl { get; set; }
		public int? Id_Bez_Kom { get; set; }
		public int? Id_San { get; set; }
		public int? Id_Bez_San { get; set; }
		public int? Id_Bez_San_Diag { get; set; }

		public List<TierBehMed> Medikamente { get; set; }
	}
}
