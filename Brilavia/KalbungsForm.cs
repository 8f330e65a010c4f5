/*
 * Builds the calving entry form and turns it into a TierKaDokumentation. The form holds the place
 * and course of the calving, a group of subforms with one per calf, and the technician and
 * comment. Each calf subform asks OhrmarkenStore for a suggested ear-tag number when its sex is
 * chosen. It hands that number back if the calf is removed, its sex changes, or loaded data
 * replaces it. Loading an open booking first builds the empty form through the base constructor
 * and then fills it, adding calf subforms as needed. Calf checks run before sending and when the
 * record is built, and after sending the used ear tags become the new counter highs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PerpetualEngine.Storage;
using AppCore.InputForm;
using ManagementBase;
using Brilavia.Data;
using ManagementBase.Data;

namespace Brilavia
{
	public class KalbungsForm : DokumentationsForm
	{
		private SingleSelectionItem verbleib;
		private SingleSelectionItem verlauf;

		private GroupItem kalbGroup;

		public KalbungsForm(Parameters parameters): base("Kalbung", parameters)
		{
			AddDefaultItems();

			Add(verbleib = CreateBezeichnerSelection("Verbleib des Kalbs", "VERB"));
			Add(verlauf = CreateBezeichnerSelection("Verlauf", "VERL"));
			AddKalbGroup();

			AddSpacing();

			AddTechnikerAndKommentar();

			AddDeleteAction();
		}

		/// <summary>
		/// The base constructor runs first, so one empty calf subform already exists here. KaDatum
		/// is copied into Zeitpunkt before SetOffeneBuchung receives the booking.
		/// </summary>
		public KalbungsForm(Parameters parameters, RindOffeneBuchung buchung): this(parameters)
		{
			var k = buchung.Data.Kalbung;
			k.Zeitpunkt = k.KaDatum;

			SetOffeneBuchung(buchung);

			if (k.Id_Bez_Kalb_Verbleib != 0) {
				SetBezeichner(verbleib, k.Id_Bez_Kalb_Verbleib);
			}
			if (k.Id_Bez_Verlauf != 0) {
				SetBezeichner(verlauf, k.Id_Bez_Verlauf);
			}

			if (k.Kaelber != null) {
				for (int i = 0; i < k.Kaelber.Count; i++) {
					TierKaKalbDokumentation dk = k.Kaelber[i];
					// kalbGroup holds the calf subforms followed by the add button, so its Count
					// is one more than the number of calves, and a subform is added only when
					// index i would land on the button. Example with two loaded calves: the group
					// starts as [calf, button] with Count 2. At i=0 the first calf is reused. At
					// i=1, 2 <= 2 adds one, giving [calf, calf, button].
					if (kalbGroup.Count <= i+1) {
						AddKalb();
					}
					(kalbGroup[i] as KalbForm).SetKalbData(dk);
				}
			}

			if (k.Id_Bez_Tech.HasValue) {
				SetBezeichner(techniker, k.Id_Bez_Tech.Value);
			}
			if (k.Id_Bez_Kom.HasValue) {
				SetBezeichner(kommentar, k.Id_Bez_Kom.Value);
			}
		}

		public const string Name = "Kalbung";

		private void AddKalbGroup()
		{
			Add(kalbGroup = new GroupItem("Kälber"));
			// The add button goes in first, so every calf inserted afterwards lands in front of
			// it.
			kalbGroup.Add(new ButtonItem("Kalb hinzufügen", () => {
				AddKalb();
			}));
			AddKalb();
		}

		private void AddKalb()
		{
			KalbForm kalb = new KalbForm();
			// This handler runs when the subform's own remove button raises the event, after any
			// untouched suggested ear tag was handed back.
			kalb.RemoveRequested += delegate {
				kalb.Close();
				kalbGroup.Remove(kalb);
			};
			// Inserting at Count - 1 keeps the add button as the group's last item.
			kalbGroup.Insert(kalbGroup.Count - 1, kalb);
		}

		/// <summary>
		/// One calf's subform. letzteOhrmarke and letztesGeschlecht remember a number suggested by
		/// OhrmarkenStore and the sex it was drawn for. They are cleared as soon as the user edits
		/// the ear tag, so only an untouched suggestion is handed back.
		/// </summary>
		private class KalbForm : Form
		{
			public event Action RemoveRequested = delegate {};

			private TextItem ohrmarke;
			private SingleSelectionItem geschlecht;
			private SelectableItem totgeburt;
			private DoubleEntryItem gewicht;

			private string letzteOhrmarke;
			private BezCodeset letztesGeschlecht;

			public KalbForm(): base("Kalb")
			{
				// Only the male and female codes are offered, the two codes OhrmarkenStore keeps
				// separate series for.
				geschlecht = new SingleSelectionItem("Geschlecht", DataRetriever.GetBezeichnerCodesets("GSL").Where(g => g.Code == "m" || g.Code == "w").Select(g => new SelectableItem(g.Lang, g)));

				Add(geschlecht);
				Add(ohrmarke = CreateLongSingleLineTextItem("Ohrmarkennummer"));
				AddSpacing();
				Add(totgeburt = new SelectableItem("Totgeburt", false, SelectableItem.SelectionStyle.Checkmark));
				Add(gewicht = new DoubleEntryItem("Gewicht (kg)"));
				AddSpacing();
				Add(new ButtonItem("Entfernen", () => {
					// A suggested number that goes with the calf is given back to the store.
					if (!string.IsNullOrEmpty(letzteOhrmarke) && letztesGeschlecht != null) {
						OhrmarkenStore.GiveBack(letztesGeschlecht, letzteOhrmarke);
					}
					RemoveRequested();
				}));

				ohrmarke.ValueChanged += UpdateOhrmarke;
				totgeburt.SelectionChanged += UpdateSummary;
				geschlecht.ValueChanged += UpdateGeschlecht;
				// Called once directly, so a new calf gets a suggested ear tag for the preselected
				// sex right away.
				UpdateGeschlecht(geschlecht.CurrentSelection);
			}

			public void SetKalbData(TierKaKalbDokumentation k)
			{
				// A freshly built subform has already drawn a suggestion in its constructor, and
				// that number is handed back before the stored data replaces it.
				if (!string.IsNullOrEmpty(letzteOhrmarke) && letztesGeschlecht != null) {
					OhrmarkenStore.GiveBack(letztesGeschlecht, letzteOhrmarke);
					letzteOhrmarke = null;
				}

				if (k.Ohrmarke != null) {
					ohrmarke.Value = k.Ohrmarke;
				}

				if (k.Id_Bez_Gsl != 0) {
					// UpdateGeschlecht is detached while the stored sex is set, so selecting it
					// does not draw a new number over the loaded ear tag.
					geschlecht.ValueChanged -= UpdateGeschlecht;
					SetBezeichner(geschlecht, k.Id_Bez_Gsl);
					geschlecht.ValueChanged += UpdateGeschlecht;
				}

				if (k.TotGeb) {
					totgeburt.Selected = true;
				}

				if (k.GebGew.HasValue) {
					gewicht.Value = k.GebGew.Value;
				}


			}

			private void UpdateGeschlecht(SelectableItem item)
			{
				// The earlier suggestion is returned before drawing, so switching the sex back and
				// forth does not use up numbers.
				if (!string.IsNullOrEmpty(letzteOhrmarke) && letztesGeschlecht != null) {
					OhrmarkenStore.GiveBack(letztesGeschlecht, letzteOhrmarke);
					letzteOhrmarke = null;
				}
				// A number is drawn when the field is empty, or with per-sex numbering always,
				// even over a value the user typed.
				if (string.IsNullOrEmpty(ohrmarke.Value) || OhrmarkenStore.nachGeschlecht) {
					string om = OhrmarkenStore.Next(item.Data as BezCodeset);
					if (!string.IsNullOrEmpty(om)) {
						ohrmarke.Value = om;
						// The suggestion is recorded after writing the field, so it stays recorded
						// even if writing raises ValueChanged and UpdateOhrmarke clears these
						// fields.
						letzteOhrmarke = om;
						letztesGeschlecht = item.Data as BezCodeset;
					}
				}
				UpdateSummary();
			}

			private void UpdateOhrmarke()
			{
				// Once the user types, the number is no longer an untouched suggestion and must
				// not go back to the store.
				letztesGeschlecht = null;
				letzteOhrmarke = null;
				UpdateSummary();
			}

			private void UpdateSummary()
			{
				Summary = BuildSummary();
			}

			private void UpdateSummary(SelectableItem item)
			{
				Summary = BuildSummary();
			}

			private string BuildSummary()
			{
				// Example: with no ear tag, a female stillborn calf gives the sex's long label
				// followed by ", tot".
				if (!string.IsNullOrEmpty(ohrmarke.Value)) {
					return ohrmarke.Value;
				}
				List<string> l = new List<string>();
				BezCodeset gs = geschlecht.CurrentSelection.Data as BezCodeset;
				if (gs != null) {
					l.Add(gs.Lang);
				}
				if (totgeburt.Selected) {
					l.Add("tot");
				}
				return string.Join(", ", l);
			}

			public TierKaKalbDokumentation GetDocumentationValidated()
			{
				TierKaKalbDokumentation k = new TierKaKalbDokumentation();
				// The ear tag is required only for live calves, and a stillborn calf may keep an
				// empty one. Sex is always required, and the weight stays null when left empty.
				if (!totgeburt.Selected) {
					if (string.IsNullOrEmpty(ohrmarke.Value)) {
						throw new Exception("Keine Ohrmarkennummer eingegeben");
					}
					k.Ohrmarke = ohrmarke.Value;
				} else {
					k.Ohrmarke = ohrmarke.Value;
				}
				int? gsl = BezeichnerIdOrDefault(geschlecht);
				if (!gsl.HasValue) {
					throw new Exception("Kein Geschlecht gewählt");
				}
				k.Id_Bez_Gsl = gsl.Value;
				k.TotGeb = totgeburt.Selected;
				if (gewicht.HasValue) {
					k.GebGew = gewicht.Value;
				}
				return k;
			}

			public FormItem BuildReadonlyItem()
			{
				var tib = new ReadonlyFormItemBuilder();
				tib.IgnoreItemForSummary = i => i is ButtonItem || i is HeadlineItem;

				return new LabelItem("Kalb", true) {
					Summary = tib.BuildSummary(this.Items)
				};
			}

			public string BuildReadonlySummary()
			{
				return "Kalb: " + BuildSummary();
			}
		}

		private IEnumerable<KalbForm> KalbForms
		{
			get {
				// Skips the add button, so only calf subforms are enumerated, in display order.
				return kalbGroup.Where(i => i is KalbForm).Select(i => i as KalbForm);
			}
		}

		protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
		{
			TierKaDokumentation k = new TierKaDokumentation();
			SetBaseDataValidated(k);

			k.KaDatum = k.Zeitpunkt = datum.Value;

			k.Id_Bez_Kalb_Verbleib = BezeichnerIdOr0(verbleib);
			k.Id_Bez_Verlauf = BezeichnerIdOr0(verlauf);

			// Calf errors are swallowed here so a record can still be built, with Kaelber then
			// left unassigned. ValidateForSending reports them.
			try {
				k.Kaelber = GetKälberDokumentationenValidated();
			} catch (Exception) {
			}

			k.Id_Bez_Tech = TechnikerId;
			k.Id_Bez_Kom = KommentarId;
			return k;
		}

		protected override bool ValidateForSending()
		{
			if (ValidateBaseData()) {
				if (ValidateBezeichner(verbleib, "Kein Verbleib gewählt")) {
					if (ValidateBezeichner(verlauf, "Kein Verlauf gewählt")) {
						try {
							// The result is discarded, because the call only serves to check every
							// calf and raise the first error.
							GetKälberDokumentationenValidated();
						}
						catch (Exception e) {
							ShowError(e.Message);
							return false;
						}
						return true;
					}
				}
			}
			return false;
		}

		List<TierKaKalbDokumentation> GetKälberDokumentationenValidated()
		{
			var l = new List<TierKaKalbDokumentation>();
			int i = 0;
			foreach(var k in KalbForms) {
				try {
					// i is counted before the call, so messages name the failing calf 1-based,
					// e.g. "2. Kalb: Kein Geschlecht gewählt".
					++i;
					l.Add(k.GetDocumentationValidated());
				}
				catch (Exception e) {
					throw new Exception($"{i}. Kalb: " + e.Message);
				}
			}
			if (l.Count < 1) {
				throw new Exception("Kein Kalb angegeben");
			}
			return l;
		}

		protected override AppCore.InputForm.FormItem BuildCustomReadonlyItem(AppCore.InputForm.FormItem item)
		{
			if (item == kalbGroup) {
				var g = new GroupItem(kalbGroup.Name);
				g.AddAll(KalbForms.Select(k => k.BuildReadonlyItem()));
				return g;
			}
			return null;
		}

		protected override string BuildCustomSummary(AppCore.InputForm.FormItem item)
		{
			if (item == kalbGroup) {
				var l = KalbForms.Select(k => k.BuildReadonlySummary()).ToList();
				return string.Join("\n", l);
			}
			return null;
		}

		protected override bool IgnoreItemForPublishSummary(AppCore.InputForm.FormItem item)
		{
			// Only the animal selection and the calf list stay in the published summary, unless
			// the base class ignores them anyway.
			return (
				item != tierSelection
				&& item != kalbGroup
			) || base.IgnoreItemForPublishSummary(item);
		}

		protected override void Send()
		{
			base.Send();
			// Ear tags are saved as counter highs only after the base send. If any calf fails
			// validation nothing is saved, and any other exception from the save is ignored as
			// well.
			try {
				OhrmarkenStore.Save(GetKälberDokumentationenValidated());
			}
			catch {
			}
		}
	}
}
