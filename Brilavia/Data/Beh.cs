/*
 * Catalog entry with an int key, code and text fields, nullable day counts and price, and an int
 * Archiv flag.
 */
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class Beh
	{
		public int Id_Beh { get; set; }
		public string Code { get; set; }
		public string Term { get; set; }
		public string Kurz { get; set; }
		public string BehGruppe { get; set; }
		public string DiagnoseSchl { get; set; }
		/// <summary>
		/// The Tg fields and Preis are nullable, so null (no value given) stays distinct from 0.
		/// </summary>
		public int? BesamungStopTg { get; set; }
		public int? MilchStopTg { get; set; }
		public int? FleischStopTg { get; set; }
		public double? Preis { get; set; }
		public int? ErinnerungTg { get; set; }
		public int? WiederholungInTg { get; set; }
		public int Archiv { get; set; }

		private List<BehStdMed> Medikamente { get; set; }
	}
}
