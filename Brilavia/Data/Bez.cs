/*
 * Groups code-set entries under a string key: Bez pairs a Gruppe key with its BezCodeset list, and
 * the nested Gruppen class lists the known keys as string constants. Gruppen only supplies names
 * for the keys; nothing here checks that Gruppe holds one of them.
 */
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class Bez
	{
		/// <summary>
		/// The values are const, so they are compiled into every caller; changing one requires
		/// rebuilding the code that uses it, and anything comparing against the old text stops
		/// matching.
		/// </summary>
		public class Gruppen
		{
			/// <summary>
			/// Through ZUGART the entries run in alphabetical order of their string values, and all
			/// values are distinct. Several are prefixes of others (ABG of ABGART and ABGHIT, GSL
			/// of GSLC, EINHEIT of EINHEITART, GENOTYP of GENOTYPKL), so lookups must compare whole
			/// strings.
			/// </summary>
			public const string TierAbgang = "ABG";
			public const string AbgangsArt = "ABGART";
			public const string AbgangsArtHIT = "ABGHIT";
			public const string TierAktion = "AKTION";
			public const string Behandlung = "BEH";
			public const string BesamungsCode = "BESCODE";
			public const string Bundesland = "BLAND";
			public const string BetriebsnummernArt = "BNRART";
			public const string Bool = "BOOL";
			public const string Besamungsstation = "BSSTATION";
			public const string DiagnoseErgebnis = "DIAGNOSE";
			public const string DiagnoseSchluessel = "DIAGSCL";
			public const string Einheit = "EINHEIT";
			public const string EinheitArt = "EINHEITART";
			public const string EmbryoTransferStatus = "ETSTATUS";
			public const string Farbe = "FARB";
			public const string FutterGruppe = "FG";
			public const string FuttermittelArt = "FMART";
			public const string Genotyp = "GENOTYP";
			public const string GenotypKlasse = "GENOTYPKL";
			public const string GemelkArt = "GMART";
			public const string Geschlecht = "GSL";
			public const string Geburtstyp = "GSLC";
			public const string HerkunftstypEU = "HERKUNFT";

			public const string Haltungsgruppe = "HG";
			public const string Hornlos = "HORNLOS";
			public const string IsoLaenderCode = "ISOLC";
			public const string Tierkategorie = "KATEGORIE";
			public const string Kommentar = "KOM";
			public const string Kopplungstyp = "KOP";
			public const string KostenArt = "KOSTART";
			public const string KostenGruppe = "KOSTGRUP";
			public const string Leistungsabschnitt = "LABS";
			public const string Leistungsbeeintraechtigung = "LB";
			public const string TierLine = "LIN";
			public const string LeistungsminderndeUrsache = "LMURS";
			public const string Lokalisation = "LOK";
			public const string Leistungsspezifikation = "LSPEC";
			public const string Medikament = "MEDIKAMENT";
			public const string Mehrling = "MEHRL";

			public const string Melkanweisung = "MELKAW";
			public const string Melkfrequenz = "MELKF";
			public const string TierNutzungsArt = "NUTZART";
			public const string TierStatus = "STATUS";
			public const string StopArt = "STOPS";
			public const string SynchronisationsCode = "SYNC";
			public const string Techniker = "TECH";
			public const string TierArt = "TIERART";
			public const string TodesArt = "TODART";
			public const string TraechtigkeitsUntersuchungsErgebnis = "TU";
			public const string UmsetzungArt = "UMSART";
			public const string UmsetzungGrund = "UMSGRUND";
			public const string Verabreichungsform = "VERABFORM";
			public const string KalbVerbleib = "VERB";
			public const string GeburtsVerlauf = "VERL";
			public const string MedizinischerWirkstoff = "WIRKSTOFF";
			public const string Zuchtpraemie = "ZPR";
			public const string Zuchtuntauglich = "ZU";
			public const string ZugangsArt = "ZUGART";

			/// <summary>
			/// These two keys follow the sorted blocks and break their alphabetical order.
			/// </summary>
			public const string VermarktungsForm = "VMARKT";
			public const string MwSt = "MWST";
		}

		public string Gruppe { get; set; }
		/// <summary>
		/// Codeset is null until assigned.
		/// </summary>
		public List<BezCodeset> Codeset { get; set; }
	}
}
