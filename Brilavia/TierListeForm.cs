/*
 * Shows a filtered list of animals as tappable items, and each item opens a TierDetailForm. The
 * constructor stores the firm ids, animal-type ids and status intervals. ShowRinder then filters
 * the already sorted DataRetriever.GetTiere and adds one action per animal. Item title and summary
 * follow the current sort field and group settings, with texts looked up in the "TIERART",
 * "STATUS", "FG" and "HG" code groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PerpetualEngine.Storage;

using AppCore.InputForm;

using ManagementBase;

using Newtonsoft.Json;

using Brilavia.Data;

namespace Brilavia
{
	public class TierListeForm : FilterableForm
	{
		List<StadiumInterval> filter;
		List<int> tierarten;
		List<int> idBetriebe;

		public TierListeForm(List<StadiumInterval> filter, List<int> tierarten, List<int> idBtr)
			:base("Tiere")
		{
			this.filter = filter;
			this.tierarten = tierarten;
			this.idBetriebe = idBtr;

			ShowRinder();
		}

		#region Hilfsmethoden
		/// <summary>
		/// Builds text such as "A S1 10, S2 3": type short text "A" (or "?"), status long text "S1"
		/// with 10 days since StatusDatum, then second status "S2" with 3 days. Without a known
		/// first status it appends the days since birth instead, as in "A 400", and never shows the
		/// second status.
		/// </summary>
		static string GetStadium(Tier rind)
		{
			string text = "?";

			BezCodeset tierart = GetCodeset("TIERART", rind.Ident.Id_Bez_Art);
			if(tierart != null)
				text = tierart.Kurz;

			BezCodeset stadium = GetCodeset ("STATUS", rind.Ident.Id_Bez_Status);
			if (stadium == null) 
			{
				if (rind.Ident.Geb_Datum.HasValue)
					text += " " + GetDaysUntilToday(rind.Ident.Geb_Datum.Value);

				return text;
			}
			
			text += " " + stadium.Lang;

			if(rind.Ident.StatusDatum.HasValue)
				text += " " + GetDaysUntilToday(rind.Ident.StatusDatum.Value);

			if (rind.Ident.Id_Bez_Status2.HasValue)
			{
				stadium = GetCodeset("STATUS", rind.Ident.Id_Bez_Status2);
				if(stadium != null)
				{
					text += ", " + stadium.Lang;
					if(rind.Ident.StatusDatum2.HasValue)
						text += " " + GetDaysUntilToday(rind.Ident.StatusDatum2.Value);
				}

			}

			return text;
		}

		static int GetDaysUntilToday(DateTime date)
		{
			// Counts whole days and truncates the remainder; a future date can give a negative
			// count.
			return (DateTime.Now - date).Days;
		}

		public static string GetName(Tier rind)
		{
			// The title shows the field the list is sorted by; a null or empty value becomes "?".
			string text = DataRetriever.RindSortierung switch
			{
				DataRetriever.RindSortOption.ByName => rind.Ident.Name ?? "?",
				DataRetriever.RindSortOption.ByOhrmarke => rind.Ident.Ohrmarke ?? "?",
				DataRetriever.RindSortOption.ByStallnummer => rind.Ident.Nr ?? "?",
				_ => rind.Ident.Rufkennz,
			};

			if (String.IsNullOrEmpty(text))
				text = "?";

			return text;
		}

		public static string GetSummary(Tier rind)
		{
			string text = "";

			// Rufkennz is prefixed only when the title doesn't already show it. For example,
			// sorted by name with Rufkennz "12" and feed-group short text "2", the summary is "12
			// A S1 10, FG 2".
			if (DataRetriever.RindSortierung != DataRetriever.RindSortOption.ByRufkennzeichen)
				text = rind.Ident.Rufkennz + " ";

			text += GetStadium(rind);

			text += DataRetriever.RinderGruppe switch
			{
				DataRetriever.RinderGruppen.Futtergruppe => GetGroupText("FG", "FG", rind.Ident.Id_Bez_Fg),
				DataRetriever.RinderGruppen.Haltungsgruppe => GetGroupText("HG", "HG", rind.Ident.Id_Bez_Hg),
				_ => ""
			};

			return text;
		}

		static BezCodeset GetCodeset(string group, int? id)
		{
			if (id.HasValue)
				return DataRetriever.GetBezeichnerCodesets (group).FirstOrDefault(cs => cs.Id_Bez == id.Value);

			return null;
		}

		static string GetGroupText(string txt, string group, int? id)
		{
			if(id.HasValue)
			{
				BezCodeset bc = GetCodeset (group, id);
				if (bc != null)
					return ", " + txt + " " + bc.Kurz;
			}

			return "";
		}

		ActionItem CreateAction(Tier rind)
		{
			ActionItem rindAction = new ActionItem (GetName (rind));
			rindAction.LongSummary = true;
			rindAction.Summary = GetSummary (rind);
			rindAction.Tapped += () => Open (new TierDetailForm (rind));
			return rindAction;
		}
		#endregion

		void ShowRinder()
		{
			IEnumerable<Tier> rinder = DataRetriever.GetTiere ().Where (r =>
			{
				// Unlike GetTiereVonBetrieben, this excludes an animal that has no firm or no
				// animal type.
				if (!r.Ident.Id_Betr.HasValue || !idBetriebe.Contains(r.Ident.Id_Betr.Value))
					return false;

				if (!r.Ident.Id_Bez_Art.HasValue || !tierarten.Contains(r.Ident.Id_Bez_Art.Value))
					return false;

				// An animal with no status (null or 0) and no second status is shown at once only
				// when the filter contains the entry with Id_Bez 0; otherwise it falls through to
				// the checks below.
				if (r.Ident.Id_Bez_Status == null || r.Ident.Id_Bez_Status == 0)
				{
					if (r.Ident.Id_Bez_Status2 == null)
					{
						if (filter.Find(f => f.Code.Id_Bez == 0) != null)
							return true;
					}
				}

				StadiumInterval fs = filter.Find(f => f.Code.Id_Bez == r.Ident.Id_Bez_Status);
				if (fs != null)
				{
					// Uses the days since StatusDatum, or 0 without a date. Von and Bis are
					// inclusive bounds and each is optional: Von 10 with Bis 20 accepts 15 days
					// but not 25.
					int days = 0;
					if (r.Ident.StatusDatum.HasValue)
						days = (DateTime.Today - r.Ident.StatusDatum.Value).Days;

					bool inInterval = true;

					if (fs.Von.HasValue && days < fs.Von.Value)
						inInterval = false;

					if (fs.Bis.HasValue && days > fs.Bis.Value)
						inInterval = false;

					if (inInterval)
						return true;
				}

				// Reached only when the first status didn't match; the second status gets the same
				// interval rule.
				if (r.Ident.Id_Bez_Status2.HasValue)
				{
					fs = filter.Find(f => f.Code.Id_Bez == r.Ident.Id_Bez_Status2);
					if (fs != null)
					{
						int days = 0;
						if (r.Ident.StatusDatum2.HasValue)
							days = (DateTime.Today - r.Ident.StatusDatum2.Value).Days;

						if (fs.Von.HasValue && days < fs.Von.Value)
							return false;

						if (fs.Bis.HasValue && days > fs.Bis.Value)
							return false;

						return true;
					}
				}

				return false;
			});

			AddAll(rinder.Select(r => CreateAction(r)));
		}


		public class Stadium : ManagementBase.StadiumItem.Stadium
		{
			BezCodeset code;

			public Stadium(string kürzel, string name, BezCodeset code)
				:base(kürzel, name)
			{
				this.code = code;
			}

			public BezCodeset Code
			{
				get 
				{ 
					return code; 
				}
			}
		}

		public class StadiumInterval : ManagementBase.StadiumItem.StadiumInterval
		{
			public StadiumInterval()
			{

			}

			/// <summary>
			/// Copies Von, Bis and Stadium from a base interval and attaches the codeset whose
			/// Id_Bez ShowRinder matches against an animal's status.
			/// </summary>
			public StadiumInterval(ManagementBase.StadiumItem.StadiumInterval i, BezCodeset c)
			{
				Von = i.Von;
				Bis = i.Bis;
				Stadium = i.Stadium;
				Code = c;
			}

			public BezCodeset Code { get; set; }
		}
	}
}
