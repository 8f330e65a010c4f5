/*
 * Identity and master data of one Tier: an int Id_Tier plus strings for numbers and names,
 * nullable dates and weights, and many nullable Id_Bez_ references.
 */
using System;

namespace Brilavia.Data
{
	public class TierIdent
	{ 
		public int Id_Tier { get; set; }
		public string Rufkennz { get; set; }
		public string Nr { get; set; }
		public string Name { get; set; }
		public string ElectronicId { get; set; }
		public string Ohrmarke { get; set; }
		public DateTime? Geb_Datum { get; set; }
		/// <summary>
		/// The Id_Bez_ fields are nullable ints whose prefix matches BezCodeset.Id_Bez; null means
		/// no entry is set.
		/// </summary>
		public int? Id_Bez_Gsl { get; set; }
		public int? Id_Bez_Art { get; set; }
		public int? Id_Bez_Status { get; set; }
		public DateTime? StatusDatum { get; set; }
		/// <summary>
		/// Status comes in two pairs, the second suffixed 2, each with its own date field.
		/// </summary>
		public int? Id_Bez_Status2 { get; set; }
		public DateTime? StatusDatum2 { get; set; }
		public int? Stallbuch { get; set; }
		public int? Id_Zuechter { get; set; }
		public int? Id_Bez_Rasse { get; set; }
		public int? Id_Bez_Linie { get; set; }
		public int? Id_Bez_Gslc { get; set; }
		public int? Id_Betr { get; set; }
		public int? Id_Bez_Fg { get; set; }
		public int? Id_Bez_Hg { get; set; }
		public int? Id_Bez_Kategorie { get; set; }
		public int? Id_Bez_Nutzart { get; set; }
		public int? Id_Bez_Farbe { get; set; }
		public int? Id_Besitzer { get; set; }
		public string HBNr { get; set; }
		public string ALFNr { get; set; }
		public string EuNr { get; set; }
		public string AE { get; set; }
		public string Bio { get; set; }
		public double? Geb_Gew { get; set; }
		/// <summary>
		/// Abs_ and Zug_ fields are all nullable, so an animal without these entries carries nulls.
		/// </summary>
		public DateTime? Abs_Datum { get; set; }
		public double? Abs_Gew { get; set; }
		public DateTime? Zug_Datum { get; set; }
		public int? Id_Bez_Zug_Art { get; set; }
		public double? Zug_Preis { get; set; }
		public int? Zug_Id_Handeslpartner { get; set; }
		public double? Zug_Gew { get; set; }
	}
}
