/*
 * A form that records an animal's transmitter and its coupling type. The one-argument constructor
 * builds the fields for a new entry and preselects the default coupling from the settings. The
 * booking constructor runs it first and then overwrites fields with the stored values.
 * CreateDokumentation turns the fields into a TierSenderDokumentation; ValidateForSending requires
 * the base data, a transmitter text and a coupling.
 */
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;
using System;
using System.Collections.Generic;

namespace Brilavia
{
    public class SenderDokumentationForm : DokumentationsForm
    {

        /// <summary>
        /// Same text as the form title passed to the base and as the booking label in
        /// RindBuchungsData.
        /// </summary>
        public const string Name = "Tiererkennung";

        TextItem sender;
        SingleSelectionItem kopplung;

        /// <summary>
        /// Für eine neue Tierbuchung
        /// </summary>
        public SenderDokumentationForm(Parameters parameters) : base("Tiererkennung", parameters)
        {
            AddDefaultItems();
            // Text entry shown with a decimal keyboard; its text is stored unchanged in Sender.
            Add(sender = new TextItem("Sender", false) { KeyboardType = FormItem.KeyboardTypes.Decimal });
            Add(kopplung = CreateBezeichnerSelection("Kopplung", "KOP"));

            // The default coupling applies only when the settings hold one; the editing
            // constructor may overwrite it afterwards.
            var defaultEinstellungsId = DataRetriever.Einstellungen.Id_Bez_ProzessComputer_Def;
            if (defaultEinstellungsId.HasValue)
            {
                SetBezeichner(kopplung, defaultEinstellungsId.Value);
            }

            base.AddDeleteAction();
        }

        /// <summary>
        /// Füllen von offenen Buchungen
        /// </summary>
        public SenderDokumentationForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
        {
            // RindBuchungsData.CreateEditForm chooses this form when Sender is set, so bu is
            // expected to be present.
            var bu = buchung.Data.Sender;
            SetOffeneBuchung(buchung);

            if (!String.IsNullOrEmpty(bu.Sender)) this.sender.Value = bu.Sender;
            // 0 means no stored coupling, so the default from the settings stays in place.
            if(bu.Id_Bez_ProzessComputer != 0) SetBezeichner(kopplung, bu.Id_Bez_ProzessComputer);
        }

        protected override TierDokumentationBase CreateDokumentation()
        {
            var dok = new Data.TierSenderDokumentation();
            SetBaseDataValidated(dok);
            dok.Zeitpunkt = datum.Value;

            dok.Sender = sender.Value;
            // No selection becomes 0, the same value treated as "no coupling" when editing and in
            // the summary.
            dok.Id_Bez_ProzessComputer = BezeichnerIdOrDefault(kopplung).GetValueOrDefault();
            return dok;
        }

        protected override bool ValidateForSending()
        {
            // The checks run left to right and stop at the first failure.
            return ValidateBaseData() && ValidateText(this.sender, "Kein Sender") 
                && ValidateBezeichner(this.kopplung, "Kein Kopplungstyp");
        }

    }
}
