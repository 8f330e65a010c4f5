/*
 * Builds the treatment entry form and converts it to a TierMedDokumentation. It covers the dates,
 * animal, technician, treatment, drug with application form, receipt and batch numbers, dose,
 * comment, four localisation checkboxes and withdrawal periods. A loaded booking fills only fields
 * whose stored value is non-zero or non-empty. Sending demands the drug details only when a drug
 * is chosen.
 */
using System.Collections.Generic;

using PerpetualEngine.Storage;
using AppCore.InputForm;
using ManagementBase;
using Brilavia.Data;
using ManagementBase.Data;

namespace Brilavia
{
	public class MedikationForm : DokumentationsForm
	{
		private DateItem behandlungsDatum;
		private DateItem medikationsDatum;
		private SingleSelectionItem behandlung;
		/// <summary>
		/// The checkbox items are keyed by the codes passed to AddLokalisation. The loading
		/// constructor and CreateDokumentation read them back by the same literal keys, so the keys
		/// must match in all three places.
		/// </summary>
		Dictionary<string, SelectableItem> lokalisation;

		private SingleSelectionItem medikament;
		private SingleSelectionItem verabreichung;
		private DoubleEntryItem dosis;
		private NumberEntryItem warteTageMilch;
		private NumberEntryItem warteTageFleisch;
		private TextItem belegnummer;
		private TextItem charge;

		public MedikationForm(Parameters parameters) : base("Behandlung", parameters)
		{
			lokalisation = new Dictionary<string, SelectableItem>();

			Add(behandlungsDatum = new DateItem("Behandlungsdatum"));
			Add(medikationsDatum = new DateItem("Medikationsdatum"));
			AddTierSelection();
			AddSpacing();
			AddTechniker();
			Add(behandlung = CreateBezeichnerSelection("Behandlung", "BEH"));
			Add(medikament = CreateBezeichnerSelection("Medikament", "MEDIKAMENT"));
			Add(verabreichung = CreateBezeichnerSelection("Verabreichung", "VERABFORM"));
			Add(belegnummer = CreateLongSingleLineTextItem("Belegnummer"));
			Add(charge = CreateLongSingleLineTextItem("Charge"));
			AddSpacing();
			Add(dosis = new DoubleEntryItem("Dosis"));
			AddKommentar();
			AddLokalisation("VL");
			AddLokalisation("VR");
			AddLokalisation("HR");
			AddLokalisation("HL");
			Add(warteTageMilch = new NumberEntryItem("Wartezeit Milch (Tage)"));
			Add(warteTageFleisch = new NumberEntryItem("Wartezeit Fleisch (Tage)"));

			AddDeleteAction();
		}

		public MedikationForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
		{
			var tdm = buchung.Data.Medikation;
			// Zeitpunkt is set from the treatment date before SetOffeneBuchung, and
			// CreateDokumentation likewise writes that date into both fields.
			tdm.Zeitpunkt = tdm.BehDatum;

			SetOffeneBuchung(buchung);
			behandlungsDatum.Value = tdm.BehDatum;
			medikationsDatum.Value = tdm.MedDatum;

			// Zero ids, empty strings and a zero dose count as unset, so those items keep their
			// defaults, and a stored dose of 0 leaves the dose field empty.
			if (tdm.Id_Bez_Tech != 0) {
				SetBezeichner(techniker, tdm.Id_Bez_Tech);
			}
			if (tdm.Id_Bez_Beh != 0) {
				SetBezeichner(behandlung, tdm.Id_Bez_Beh);
			}
			if (tdm.Id_Bez_Med != 0) {
				SetBezeichner(medikament, tdm.Id_Bez_Med);
			}
			if (tdm.Id_Bez_VerabForm != 0) {
				SetBezeichner(verabreichung, tdm.Id_Bez_VerabForm);
			}
			if (!string.IsNullOrEmpty(tdm.BelegNr)) {
				belegnummer.Value = tdm.BelegNr;
			}
			if (!string.IsNullOrEmpty(tdm.Charge)) {
				charge.Value = tdm.Charge;
			}
			if (tdm.Dosis != 0) {
				dosis.Value = tdm.Dosis;
			}
			if (tdm.Id_Bez_Kom.HasValue) {
				SetBezeichner(kommentar, tdm.Id_Bez_Kom.Value);
			}
			if (tdm.Lok_vl) {
				lokalisation["VL"].Selected = true;
			}
			if (tdm.Lok_vr) {
				lokalisation["VR"].Selected = true;
			}
			if (tdm.Lok_hl) {
				lokalisation["HL"].Selected = true;
			}
			if (tdm.Lok_hr) {
				lokalisation["HR"].Selected = true;
			}
			if (tdm.StopTgMilch.HasValue) {
				warteTageMilch.Value = tdm.StopTgMilch.Value;
			}
			if (tdm.StopTgFleisch.HasValue) {
				warteTageFleisch.Value = tdm.StopTgFleisch.Value;
			}
		}

		protected void AddLokalisation(string suffix)
		{
			// Each label is "Lokalisation " plus the key, e.g. "Lokalisation VL". Adding the same
			// key twice throws from Dictionary.Add.
			SelectableItem lok = new SelectableItem(string.Format("Lokalisation {0}", suffix), SelectableItem.SelectionStyle.Default);
			lokalisation.Add(suffix, lok);
			Add(lok);
		}

		public const string Name = "Behandlung";

		protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
		{
			TierMedDokumentation m = new TierMedDokumentation();
			SetBaseDataValidated(m);

			m.BehDatum = m.Zeitpunkt = behandlungsDatum.Value;
			m.MedDatum = medikationsDatum.Value;

			// Technician, treatment, drug and application form fall back to 0 when nothing is
			// chosen, which the loading constructor reads as unset.
			m.Id_Bez_Tech = BezeichnerIdOr0(techniker);

			m.Id_Bez_Beh = BezeichnerIdOr0(behandlung);

			m.Id_Bez_Med = BezeichnerIdOr0(medikament);
			m.Id_Bez_VerabForm = BezeichnerIdOr0(verabreichung);

			m.BelegNr = belegnummer.Value;
			m.Charge = charge.Value;
			m.Id_Bez_Kom = KommentarId;

			m.Lok_vl = lokalisation["VL"].Selected;
			m.Lok_vr = lokalisation["VR"].Selected;
			m.Lok_hr = lokalisation["HR"].Selected;
			m.Lok_hl = lokalisation["HL"].Selected;

			if (dosis.HasValue) {
				m.Dosis = dosis.Value;
			}
			if (warteTageMilch.HasValue) {
				// Withdrawal days are stored as rounded whole numbers and stay null when the field
				// is empty.
				m.StopTgMilch = warteTageMilch.RoundedValue;
			}
			if (warteTageFleisch.HasValue) {
				m.StopTgFleisch = warteTageFleisch.RoundedValue;
			}
			return m;
		}

		protected override bool ValidateForSending()
		{
			if (ValidateBaseData()) {
				if (ValidateBezeichner(techniker, "Kein Techniker gewählt")) {
					if (ValidateBezeichner(behandlung, "Keine Behandlung gewählt")) {
						// Without a drug, the form is valid once the base data, technician and
						// treatment pass. With a drug, the application form, receipt number, batch
						// and dose must all be given, checked in that order, and the missing dose
						// is reported through ShowError's result.
						if (BezeichnerIdOr0(medikament) != 0) {
							if (ValidateBezeichner(verabreichung, "Keine Verabreichungsform gewählt")) {
								if (ValidateText(belegnummer, "Keine Belegnummer angegeben")) {
									if (ValidateText(charge, "Keine Charge angegeben")) {
										if (dosis.HasValue) {
											return true;
										}
										return ShowError("Keine Dosis angegeben");
									}
								}
							}
							// Reached when the application form, receipt number or batch check
							// fails.
							return false;
						}
						return true;
					}
				}
			}
			return false;
		}

		protected override bool IgnoreItemForPublishSummary(AppCore.InputForm.FormItem item)
		{
			// The published summary lists only the animal, technician, treatment, drug and
			// comment.
			return (
				item != tierSelection
				&& item != techniker
				&& item != behandlung
				&& item != medikament
				&& item != kommentar
			) || base.IgnoreItemForPublishSummary(item);
		}
	}
}
