/*
 * Shows a sent work day from an ArbeitszeitViewModel: gross and net work time and the day note.
 * Below that are a text field for additions and a send button. Sending appends the addition to the
 * day note and queues the Arbeitstag for publishing. It then replaces the input group and button
 * with a summary line showing what was sent.
 */
using AppCore.InputForm;
using AppCore;
using PerpetualEngine.Storage;
using System;

namespace ManagementBase
{
    public class ZeiterfassungsZusammenfassungForm : Form
    {
        readonly ArbeitszeitViewModel viewModel;

        LabelItem tagesnotizLabel;
        GroupItem ergänzungenGroup;
        TextItem tagesnotizErgänzungen;
        ButtonItem sendenButton;
        GroupItem zusammenfassungsGroup;

        public ZeiterfassungsZusammenfassungForm (ArbeitszeitViewModel viewModel) : base (Translate.Zeiterfassung)
        {
            this.viewModel = viewModel;
            Init();
        }

        void Init()
        {
            zusammenfassungsGroup = new GroupItem (Translate.gesendeteZusammenfassung);
            ergänzungenGroup = new GroupItem (Translate.Ergänzungen);

            LabelItem bruttoArbeitsZeitItem = new LabelItem (Translate.Bruttoarbeitszeit) { LongSummary = true, Summary = viewModel.BruttoWorkTimeStdMin, Icon = AppIcon.work_time_L };
            LabelItem nettoArbeitsZeitItem = new LabelItem (Translate.Nettoarbeitszeit) { LongSummary = true, Summary = viewModel.NettoWorkTimeStdMin, Icon = AppIcon.work_time_L };

            tagesnotizLabel = new LabelItem (Translate.Tagesnotiz)
            {
                LongSummary = true,
                Summary = string.IsNullOrEmpty (viewModel.Tagesnotiz) ? Translate.keineTagesnotizVorhanden : viewModel.Tagesnotiz
            };

            tagesnotizErgänzungen = new TextItem
               ( ""
               , true
               , 3
            );

            if (string.IsNullOrEmpty(tagesnotizLabel.Summary))
            {
                tagesnotizLabel.Summary = Translate.keineTagesnotizVorhanden;
            }

            sendenButton = new ButtonItem (Translate.ErgänzungenSenden);

            // Assigning with = replaces any earlier Tapped handler instead of adding one.
            sendenButton.Tapped = SendErgänzungen;

            zusammenfassungsGroup.Add (bruttoArbeitsZeitItem);
            zusammenfassungsGroup.Add (nettoArbeitsZeitItem);
            zusammenfassungsGroup.Add (tagesnotizLabel);

            ergänzungenGroup.Add (tagesnotizErgänzungen);

            Add (zusammenfassungsGroup);
            Add (ergänzungenGroup);

            AddSpacing ();

            Add (sendenButton);
        }

        void SendErgänzungen ()
        {
            LabelItem summaryItem = new LabelItem (Translate.Ergänzung)
            {
                LongSummary = true,
                Summary = Translate.keineErgänzungenVorhanden
            };

            // With empty input nothing is queued, and the summary line shows the "no additions"
            // text.
            if (!string.IsNullOrEmpty(tagesnotizErgänzungen.Value))
            {
                // For example, note "Regen" plus "Zaun fertig" gives "Regen\nZaun fertig". With an
                // empty note, Trim removes the leading newline, leaving "Zaun fertig".
                var notizInclErgänzung = viewModel.Tagesnotiz + "\n" + tagesnotizErgänzungen.Value;
                notizInclErgänzung = notizInclErgänzung.Trim();
                viewModel.AddBemerkung(notizInclErgänzung);

                SharedManagementApp.ArbeitstagQueue.Add (new PublishableArbeitstag (viewModel.Arbeitstag));

                summaryItem.Summary = tagesnotizErgänzungen.Value;
            }


            // The group and button are removed in both cases, so the form can send only once.
            Remove (ergänzungenGroup);

            Remove (sendenButton);

            zusammenfassungsGroup.Add (summaryItem);
        }
    }
}
