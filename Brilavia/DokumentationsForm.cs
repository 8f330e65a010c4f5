/*
 * Base for animal documentation forms. It builds the shared date, animal, technician and comment
 * inputs and reads their selections back into a documentation record. Validators show an alert and
 * return false when a selection is missing. Subclass constructors call AddDefaultItems and the
 * other Add helpers first, because SetOffeneBuchung, CreateDokumentation and the validators only
 * read fields those helpers assign. When work plans exist, the animal list is narrowed to the plan
 * chosen last time, which is kept in storage. UpdateOpenDocumentation wraps each new record from
 * CreateDokumentation into the open booking that OffeneBuchung exposes.
 */
using System;
using System.Collections.Generic;
using AppCore.InputForm;
using Brilavia.Data;
using ManagementBase;
using ManagementBase.Data;
using static AppCore.SharedApp;
using System.Linq;
using Betrieb = Brilavia.Data.Betrieb;

namespace Brilavia
{
	public abstract class DokumentationsForm : TierDokumentationsForm
	{
		protected SingleSelectionItem tierSelection;
		protected DateItem datum;
		protected SingleSelectionItem techniker;
		protected SingleSelectionItem kommentar;
		protected List<Betrieb> betriebe;
		protected RindOffeneBuchung offeneBuchung;
		/// <summary>
		/// Plan whose animals the list currently shows; null means every animal of betriebe.
		/// </summary>
		Arbeitsplan aktuellerPlan;

		public DokumentationsForm(string name, Parameters parameters)
			: base(name)
		{
			betriebe = parameters.Betriebe;
		}

        /// <summary>
        /// Only fills items that already exist, so call it after the Add helpers. A TierId of 0 is
        /// treated as no animal, and a missing date or animal item is skipped.
        /// </summary>
        public void SetOffeneBuchung(RindOffeneBuchung buchung)
        {
			offeneBuchung = buchung;

			var doku = buchung.Data.Dokumentation;

			if(doku.TierId != 0 && tierSelection != null)
            {
				var tier = DataRetriever.GetTier(doku.TierId);
				tierSelection.Select(tier);
            }

			if(datum != null)
            {
				datum.Value = doku.Zeitpunkt;
            }
		}
        /// <summary>
        /// Date first, then the animal picker, then a gap before the items each subclass adds.
        /// </summary>
        protected void AddDefaultItems()
        {
			AddDatum();
            AddTierSelection();
            AddSpacing();
        }

        protected void AddTierSelection()
        {
			SingleSelectionItem pbItem = null;

			// prüfe arbeitsplan
			if (DataRetriever.Arbeitspläne.Count > 0)
			{
				// The handler below writes to the same group and key, so the stored choice carries
				// over to the next form that opens.
				var store = PerpetualEngine.Storage.SimpleStorage.EditGroup("Arbeisplan");
				// A missing key becomes an empty string, so the name lookup below never compares
				// against null.
				var pname = store.Get("last") ?? "";

				aktuellerPlan = DataRetriever.Arbeitspläne.FirstOrDefault(p => pname == p.Name);

				// This first entry has no data, so choosing it sets aktuellerPlan to null and
				// brings back the unfiltered list.
				var pbitems = new List<SelectableItem> { new SelectableItem("alle Tiere", SelectableItem.SelectionStyle.List) };
				foreach (var plan in DataRetriever.Arbeitspläne)
					pbitems.Add(new SelectableItem(plan.Name, plan, SelectableItem.SelectionStyle.List));
				pbItem = new SingleSelectionItem("Arbeitsplan", pbitems);

				if (aktuellerPlan != null)
					pbItem.Select(i => pname == i.Name);

				// The handler uses tierSelection, which is only assigned further down, but it runs
				// later on a user change. Picking the plan already shown does not rebuild the
				// list.
				pbItem.ValueChanged += (item) =>
				{
					if (aktuellerPlan != item.Data)
					{
						// Keeps the first three entries, the plan picker, its blank headline and the
						// neutral choice, and swaps only the animal items below them.
						tierSelection.RemoveRange(3, tierSelection.Count - 3);
						aktuellerPlan = item.Data as Arbeitsplan;
						tierSelection.AddAll(GetTierItems());
						store.Put("last", aktuellerPlan != null ? aktuellerPlan.Name : "");
					}
				};
			}

			// GetTierItems reads the aktuellerPlan restored above, so the first list already
			// follows the stored plan.
			tierSelection = AddSingleSelectionItem("Tier", GetTierItems());

			if(pbItem != null)
            {
				// The plan picker is put at index 0 and a headline at 1, ahead of the neutral choice; the handler
				// relies on exactly these three leading entries.
				tierSelection.Insert(0, pbItem);
				tierSelection.Insert(1, new HeadlineItem(""));
			}
		}

        /// <summary>
        /// Lazy iterator. With a plan it maps each TierId and skips ids for which GetTier returns
        /// null, so a plan with ids 5 and 7, where 7 is unknown, yields one item. Without a plan it
        /// yields all animals of betriebe.
        /// </summary>
        private IEnumerable<SelectableItem> GetTierItems()
        {
            if(aktuellerPlan != null)
            {
                foreach(var id in aktuellerPlan.TierIds)
                {
					var tier = DataRetriever.GetTier(id);
					if (tier != null)
						yield return SelectionOptionsCreator.FromTier(tier);
				}
            }
            else
            {
				foreach (var item in SelectionOptionsCreator.FromTiere(DataRetriever.GetTiere(betriebe)))
					yield return item;
			}
        }

        protected void AddDatum()
        {
			Add(datum = new DateItem("Datum"));
        }

        protected void AddTechnikerAndKommentar()
        {
			AddTechniker();
			AddKommentar();
		}

		protected void AddTechniker()
		{
			Add(techniker = CreateBezeichnerSelection("Techniker", "TECH"));
		}

		protected void AddKommentar()
		{
			Add(kommentar = CreateBezeichnerSelection("Kommentar", "KOM"));
		}

		/// <summary>
		/// Null when the item was never added or holds no BezCodeset selection.
		/// </summary>
		protected int? TechnikerId => techniker == null ? null : BezeichnerIdOrDefault(techniker);
        protected int? KommentarId => kommentar == null ? null : BezeichnerIdOrDefault(kommentar);

		protected static SingleSelectionItem CreateBezeichnerSelection(string name, string bezeichnerGruppe)
        {
            var list = SelectionOptionsCreator
				.FromBezeichnerCodesets(DataRetriever.GetBezeichnerCodesets(bezeichnerGruppe).Where(b => b.Archiv == 0).ToList());
			return CreateSingleSelectionItem(name, list);
		}

		/// <summary>
		/// Selects the first entry whose BezCodeset has this id and skips entries without data. If
		/// nothing matches, the current selection stays as it is.
		/// </summary>
		protected static void SetBezeichner(SingleSelectionItem item, int id)
        {
			foreach(var e in item)
            {
				if(e.Data != null)
                {
					var bez = e.Data as BezCodeset;
					if(bez.Id_Bez == id)
                    {
						item.Select(bez);
                        break;
                    }
                }
            }
        }

		protected static SingleSelectionItem CreateAdresseSelection(string name)
		{
			var list = SelectionOptionsCreator
				.FromAdressen(DataRetriever.GetAdressen());
			return CreateSingleSelectionItem(name, list);
		}

		/// <summary>
		/// Same search as SetBezeichner, matched on Adresse.Id.
		/// </summary>
		protected static void SetAdresse(SingleSelectionItem item, int id)
		{
			foreach (var e in item)
			{
				if (e.Data != null)
				{
					var adresse = e.Data as Adresse;
					if (adresse.Id == id)
					{
						item.Select(adresse);
						break;
					}
				}
			}
		}

        /// <summary>
        /// Zeitpunkt gets the current time here, and a subclass may overwrite it afterwards. TierId
        /// is left untouched when no valid animal is selected.
        /// </summary>
        protected void SetBaseDataValidated(TierDokumentationBase dokumentation)
        {
			dokumentation.Zeitpunkt = DateTime.Now;

			if (tierSelection != null)
			{
				var tier = GetSelectionData<Tier>(tierSelection);
				if (tier != null)
					dokumentation.TierId = tier.Ident.Id_Tier;
			}
		}

        /// <summary>
        /// A form without an animal picker passes.
        /// </summary>
        protected bool ValidateBaseData() => tierSelection == null || ValidateSelectionData<Tier>(tierSelection, "Kein Tier gewählt");

        /// <summary>
        /// True only when a selection exists and its data is non-null and of type T.
        /// </summary>
        protected static bool SelectionDataIsValid<T>(SingleSelectionItem item) => !(item.CurrentSelection?.Data is null || !(item.CurrentSelection.Data is T));

        /// <summary>
        /// Always returns false so it can end a chain such as valid || ShowError(...).
        /// </summary>
        protected bool ShowError(string errorMessage) { AppCore.SharedApp.Screen.ShowAlertMessage("Fehler", errorMessage); return false; }

        protected bool ValidateSelectionData<T>(SingleSelectionItem item, string errorMessage)
        {
            return SelectionDataIsValid<T>(item) || ShowError(errorMessage);
        }

		/// <summary>
		/// Returns default(T) when invalid. The cast through object allows the generic conversion.
		/// </summary>
		protected static T GetSelectionData<T>(SingleSelectionItem item) => SelectionDataIsValid<T>(item) ? (T)(object)item.CurrentSelection.Data : default(T);

		// ---------------- texte
		protected bool ValidateText(TextItem item, string errorMessage)
        {
			if (string.IsNullOrEmpty(item.Value))
			{
				AppCore.SharedApp.Screen.ShowAlertMessage("Fehler", errorMessage);
				return false;
			}
			return true;
		}

		// ----------------- bezeichner
		protected bool ValidateBezeichner(SingleSelectionItem item, string errorMessage)
        {
			if (!SelectionDataIsValid<BezCodeset>(item))
			{
				AppCore.SharedApp.Screen.ShowAlertMessage("Fehler", errorMessage);
				return false;
			}
			return true;
		}

		protected static int? BezeichnerIdOrDefault(SingleSelectionItem item) => SelectionDataIsValid<BezCodeset>(item) ? (item.CurrentSelection.Data as BezCodeset).Id_Bez : (int?)null;

		/// <summary>
		/// Like BezeichnerIdOrDefault, but yields 0 instead of null.
		/// </summary>
		protected static int BezeichnerIdOr0(SingleSelectionItem item) => SelectionDataIsValid<BezCodeset>(item) ? (item.CurrentSelection.Data as BezCodeset).Id_Bez : 0;

        // ------------------ adresse
		protected bool ValidateAdresse(SingleSelectionItem item, string errorMessage) => SelectionDataIsValid<Adresse>(item) || ShowError(errorMessage);
		protected static int? AdresseIdOrDefault(SingleSelectionItem item) => SelectionDataIsValid<Adresse>(item) ? (item.CurrentSelection.Data as Adresse).Id : (int?)null;

        protected static TextItem CreateLongSingleLineTextItem(string name) => new TextItem(name, true, 1);

        /// <summary>
        /// Returns without change when betrieb is null. Otherwise the label goes above everything
        /// else in the published form.
        /// </summary>
        protected void InsertBetriebsLabel(PublishableForm form, Betrieb betrieb)
        {
			if (betrieb == null)
				return;

			form.Insert(0, new LabelItem("Betrieb") { Summary = betrieb.Name });
		}

        /// <summary>
        /// Forms without an animal picker get no firm label.
        /// </summary>
        protected override void UpdatePublishedForm(PublishableForm form)
        {
			if (tierSelection == null)
				return;

			InsertBetriebsLabel(form, DataRetriever.GetFirm(tierSelection.CurrentSelection.Data as Tier));
		}

        /// <summary>
        /// The first call creates the booking. Later calls replace only its data, so the same
        /// booking object stays exposed through OffeneBuchung.
        /// </summary>
        protected override void UpdateOpenDocumentation()
        {
			if(offeneBuchung == null)
            {
				offeneBuchung = new RindOffeneBuchung(CreateDokumentation());
			}
            else
            {
				offeneBuchung.Data = new RindBuchungsData(CreateDokumentation());
			}
        }

        protected override BuchungsState OffeneBuchung => offeneBuchung;

        protected override string GetSummary(TierDokumentationBase dokumentation) => new RindBuchungsData(dokumentation).Summary;

        public class Parameters
		{
			public List<Betrieb> Betriebe;
		}
	}
}
