/*
 * Static access point to the loaded management data and to the animal-list display preferences.
 * Sort field, sort direction and displayed group are read from the "Preferences" storage group
 * into static fields on first use of the type. Each setter updates its field and writes the new
 * value back. Data accessors return an empty list or a new object when a collection is missing, so
 * callers need no null checks. Animal lists pass through the extension methods at the bottom,
 * which filter by firm and sort by the current preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PerpetualEngine.Storage;

using ManagementBase;

using Brilavia.Data;
using PerpetualEngine;

namespace Brilavia
{

	public class DataRetriever : ManagementBase.DataRetriever
	{
		#region Hilfsklassen
		public enum RindSortOption
		{
			ByRufkennzeichen,
			ByName,
			ByOhrmarke,
			ByStallnummer
		}

		public enum RinderGruppen
		{
			Futtergruppe,
			Haltungsgruppe
		}
		#endregion

		#region Konstanten-Zugriff
		static ManagementData ManagementData => ManagementBase.DataRetriever.ManagementData as ManagementData;

		static SimpleStorage Storage => SimpleStorage.EditGroup("Preferences");
		#endregion

		static RindSortOption rindSortierung = GetStoredRindSortOption ();
		static bool rindSortDesc = GetStoredRindSortDesc();
		static RinderGruppen rindGruppe = GetStoredRindGruppe ();

		static RindSortOption GetStoredRindSortOption()
		{
			string v = Storage.Get ("RindSortierung");
			// A missing key, or a value that fails to convert, falls back to ByRufkennzeichen. The
			// exception is swallowed so a bad stored value can't stop the static fields from
			// initialising.
			if (v != null) 
			{
				try
				{
					return v.ToEnum<RindSortOption>();
				}
				catch(Exception)
				{
                    // nothing to do here
                }
			}
			return RindSortOption.ByRufkennzeichen;
		}

		static bool GetStoredRindSortDesc()
		{
			string srsd = Storage.Get("RindSortDesc");
			if(srsd != null)
			{
				try
				{
					return bool.Parse(srsd);
				}
				catch(Exception)
				{
                    // nothing to do here
                }
            }

            return false;
		}

		/// <summary>
		/// Raised with the current sort field whenever sort field or direction is set, even when
		/// the value is unchanged.
		/// </summary>
		public static event Action<RindSortOption> RindSortierungChanged;

		public static RindSortOption RindSortierung
		{
			get
			{
				return rindSortierung;
			}

			set
			{
				rindSortierung = value;
				Storage.Put ("RindSortierung", value.ToString());

				RindSortierungChanged?.Invoke(value);
			}
		}

		public static bool RindSortDesc
		{
			get
			{
				return rindSortDesc;
			}

			set
			{
				rindSortDesc = value;
				Storage.Put ("RindSortDesc", value.ToString());

				RindSortierungChanged?.Invoke(rindSortierung);
			}
		}

		static RinderGruppen GetStoredRindGruppe()
		{
			string v = Storage.Get ("RindGruppe");
			if (v != null) 
			{
				try
				{
					return v.ToEnum<RinderGruppen>(); 
				}
				catch(Exception)
				{
                    // nothing to do here
                }
            }
            return RinderGruppen.Futtergruppe;
        }

		public static RinderGruppen RinderGruppe 
		{ 
			get
			{
				return rindGruppe;
			}

			set
			{
				// Only a different value is written to storage, and no event is raised for this
				// setting.
				if (rindGruppe != value)
				{
					rindGruppe = value;
					Storage.Put ("RindGruppe", value.ToString ());
				}
			}
		}

		#region Zugriffe
		public static List<Betrieb> GetFirms()
		{
			return ManagementData.Betriebe ?? new List<Betrieb>();
		}

		public static Betrieb GetFirm(Tier tier)
		{
			if (tier == null)
				return null;

			// An animal without Id_Betr belongs to every firm, so it yields the first firm in the
			// list; an animal with null Ident yields null.
			return GetFirms().Where (b => tier.BelongsToFirm (b.Id)).FirstOrDefault ();
		}

		public static List<Tier> GetTiere()
		{
			// Sorted by the current preferences and copied into a list, so a later change of the
			// sort settings doesn't reorder a list already returned.
			return GetTiereOrDefault ().GetSortiert().ToList();
		}

		public static Tier GetTier(int id)
		{
			// Searches the unsorted data and returns null when no animal has this id.
			return GetTiereOrDefault().Find(t => t.Ident.Id_Tier == id);
		}

		public static List<Tier> GetTiere(List<Betrieb> betriebe)
		{
			return GetTiereOrDefault ().GetTiereVonBetrieben (betriebe).GetSortiert().ToList ();
		}

		public static List<Bulle> GetBullen()
		{
			return ManagementData.Bullen ?? new List<Bulle> ();
		}

		public static List<BezCodeset> GetBezeichnerCodesets(string Gruppe)
		{
			// SingleOrDefault throws if two Bez entries share the same Gruppe; an unknown group
			// yields an empty list.
			Bez b = GetBezeichner ().SingleOrDefault (b2 => b2.Gruppe == Gruppe);
			if (b == null)
				return new List<BezCodeset> ();

			return b.Codeset;
		}

		public static List<Bez> GetBezeichner()
		{
			return ManagementData.Bezeichner ?? new List<Bez> ();
		}

		public static List<Adresse> GetAdressen()
		{
			return ManagementData.Adressen ?? new List<Adresse> ();
		}

		public static List<Rasse> GetRassen()
		{
			return ManagementData.Rassen ?? new List<Rasse>();
		}

		public static Med GetMedikament(int? id)
		{
			if (!id.HasValue)
				return null;

			// Without a medicine list no medicine is found, as with the other accessors.
			return (ManagementData.Medikamente ?? new List<Med>()).Find (m => m.Id_Med == id.Value);
		}

		static List<Tier> GetTiereOrDefault()
		{
			return ManagementData.Tiere ?? new List<Tier> ();
		}

        public static List<string> GetDokumentationstypen()
        {
            return ManagementData.Dokumentationstypen ?? new List<string>();
        }

		/// <summary>
		/// When the source list or object is missing, each call returns a new one, so changes made
		/// to such a fallback are not stored in ManagementData.
		/// </summary>
		public static List<Arbeitsplan> Arbeitspläne => ManagementData.Arbeitsplaene ?? new List<Arbeitsplan>();

        public static Einstellungen Einstellungen { get => ManagementData.Einstellungen ?? new Einstellungen(); }
        #endregion
    }

    internal static class DataRetrieverExtensions
    {
        /// <summary>
        /// Ties on name, ear tag or stall number are broken by Rufkennz ascending, even in
        /// descending mode. For example, sorting by name descending puts "Berta" before two "Anna"
        /// entries, and those two are ordered by Rufkennz ascending.
        /// </summary>
        public static IEnumerable<Tier> GetSortiert(this IEnumerable<Tier> input)
        {
            if (DataRetriever.RindSortDesc)
            {
                return DataRetriever.RindSortierung switch
                {
                    DataRetriever.RindSortOption.ByName => input.OrderByDescending(t => t.Ident.Name).ThenBy(t => t.Ident.Rufkennz),
                    DataRetriever.RindSortOption.ByOhrmarke => input.OrderByDescending(t => t.Ident.Ohrmarke).ThenBy(t => t.Ident.Rufkennz),
                    DataRetriever.RindSortOption.ByStallnummer => input.OrderByDescending(t => t.Ident.Nr).ThenBy(t => t.Ident.Rufkennz),
                    _ => input.OrderByDescending(t => t.Ident.Rufkennz),
                };
            }
            return DataRetriever.RindSortierung switch
            {
                DataRetriever.RindSortOption.ByName => input.OrderBy(t => t.Ident.Name).ThenBy(t => t.Ident.Rufkennz),
                DataRetriever.RindSortOption.ByOhrmarke => input.OrderBy(t => t.Ident.Ohrmarke).ThenBy(t => t.Ident.Rufkennz),
                DataRetriever.RindSortOption.ByStallnummer => input.OrderBy(t => t.Ident.Nr).ThenBy(t => t.Ident.Rufkennz),
                _ => input.OrderBy(t => t.Ident.Rufkennz),
            };
        }

        public static IEnumerable<Tier> GetTiereVonBetrieben(this IEnumerable<Tier> input, IEnumerable<Betrieb> betriebe)
        {
            // Animals with a null Ident are dropped. Animals without Id_Betr are kept whatever the
            // firms, so an empty betriebe list keeps only those animals.
            return input.Where(t => t.Ident != null && (!t.Ident.Id_Betr.HasValue || betriebe.Any(b => b.Id == t.Ident.Id_Betr.Value)));
        }

        public static bool BelongsToFirm(this Tier t, int betriebId)
        {
            return t.Ident != null &&
                (
                    t.Ident.Id_Betr.HasValue
                    ? t.Ident.Id_Betr.Value == betriebId
                    : true
                );
        }

        public static DateTime? DatumLetzteKalbung(this Tier tier)
        {
            // Takes the last entry by list position, not by date; a null or empty Kalbungen gives
            // null.
            TierKa ka = tier.Kalbungen?.LastOrDefault();
            return ka?.KaDatum;
        }
    }
}
