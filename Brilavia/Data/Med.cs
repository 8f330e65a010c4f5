/*
 * Catalog record keyed by int Id_Med, with code and text fields, nullable day counts, amounts and
 * price, and an int Archiv flag.
 */
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class Med
	{ 
		public int Id_Med { get; set; }
		public string Code { get; set; }
		public string Term { get; set; }
		public string Kurz { get; set; }
		public string MedGruppe { get; set; }
		public string VerabArt { get; set; }
		public int? DosierEinh { get; set; }
		public string Hersteller { get; set; }
		public string Chargennummer { get; set; }
		public string Einheit { get; set; }
		public string Anwendungsvorschrift { get; set; }
		/// <summary>
		/// Aktiv is a nullable char rather than a bool; a new instance holds null.
		/// </summary>
		public char? Aktiv { get; set; }
		public int? MilchStopTg { get; set; }
		public int? FleischStopTg { get; set; }
		public int? BesamungStopTg { get; set; }
		public int? ErinnerungTg { get; set; }
		public double? Preis { get; set; }
		public int? Anwendungsdauer { get; set; }
		public int? Bestandsmenge { get; set; }
		/// <summary>
		/// BelegNr is an int? here but a string in TierBehMed and the Dokumentation classes.
		/// </summary>
		public int? BelegNr { get; set; }
		public int Archiv { get; set; }
	}
}
