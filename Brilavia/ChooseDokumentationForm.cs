/*
 * Builds the documentation start menu: a farm selection filled from DataRetriever.GetFirms, then
 * one action for each documentation type that DataRetriever.GetDokumentationstypen lists, checked
 * in a fixed order. The actions are registered as depending items of the farm selection and then
 * added to the form. Tapping an action packs the farms selected at that moment into a
 * DokumentationsForm.Parameters and opens the form that the action's factory builds for those
 * parameters.
 */
using AppCore.InputForm;
using ManagementBase;
using ManagementBase.Data;
using Brilavia.Data;
using Betrieb = Brilavia.Data.Betrieb;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brilavia
{
    /// <summary>
    /// Start form: a farm selection followed by one action per documentation type that
    /// DataRetriever reports.
    /// </summary>
    public class ChooseDokumentationForm : DokumentationAuswahlForm
    {
        private DokumentationBetriebSelection betriebe;      

        public ChooseDokumentationForm() : base("Dokumentation")
        {      
            // The selection has to exist before CreateDokumenteListe runs, because that method
            // assigns the action list to its DependingItems.
            betriebe = DokumentationBetriebSelection.Create(SelectionOptionsCreator.FromFirms(DataRetriever.GetFirms()));
            Add(betriebe);
            CreateDokumenteListe();
        }

        private void CreateDokumenteListe()
        {
            AddSpacing();

            var types = DataRetriever.GetDokumentationstypen();
            // Collecting the actions in one list lets the same set be given to the farm selection
            // as DependingItems and added to the form with AddAll. If no type name matches, the
            // list stays empty and only the spacing follows the farm selection.
            var result = new List<FormItem>();

            // Each action is added only when its type name is in the list; the strings must match
            // the documentation class names exactly.
            if (types.Contains("TierBrDokumentation"))
            {
                result.Add(CreateActionItem("Brunst", (p) => new BrunstDokumentationForm(p)));
            }
            if (types.Contains("TierBsDokumentation"))
            {
                result.Add(CreateActionItem("Besamung", p => new BesamungsForm(p)));
            }
            if (types.Contains("TierTuDokumentation"))
            {
                result.Add(CreateActionItem("Trächtigkeitsuntersuchung", p => new TrächtigkeitsUntersuchungsForm(p)));
            }
            if (types.Contains("TierTroDokumentation"))
            {
                result.Add(CreateActionItem("Trockenstellung", p  => new TrockenstellungsForm(p)));
            }
            if (types.Contains("TierKaDokumentation"))
            {
                result.Add(CreateActionItem("Kalbung", p => new KalbungsForm(p)));
            }
            if (types.Contains("TierAbsetzDokumentation"))
            {
                result.Add(CreateActionItem("Absetzen", p => new AbsetzenForm(p)));
            }
            if (types.Contains("TierZugangDokumentation"))
            {
                result.Add(CreateActionItem("Zugang", p => new ZugangsForm(p)));
            }
            if (types.Contains("TierAbgangDokumentation"))
            {
                result.Add(CreateActionItem("Abgang", p => new AbgangsForm(p)));
            }
            if (types.Contains("TierMedDokumentation"))
            {
                result.Add(CreateActionItem("Behandlung", (p) => new MedikationForm(p)));
            }
            if (types.Contains("TierGewDokumentation"))
            {
                result.Add(CreateActionItem("Gewichtserfassung", p => new GewichtserfassungsForm(p)));
            }
            if (types.Contains("TierKomDokumentation"))
            {
                result.Add(CreateActionItem("Kommentar", p => new KommentarForm(p)));
            }
            if (types.Contains("TierUmsetzDokumentation"))
            {
                result.Add(CreateActionItem("Umsetzung", (p) => new UmsetzenForm(p)));
            }
            if (types.Contains("TierSenderDokumentation"))
            {
                result.Add(CreateActionItem("Tiererkennung", p => new SenderDokumentationForm(p)));
            }
            if (types.Contains("TierOMBestellungDokumentation"))
            {
                result.Add(CreateActionItem("Ohrmarkenbestellung", p => new OhrmarkenBestellForm(p)));
            }

            // The actions depend on the farm selection, so they presumably stay unavailable until
            // a farm is chosen.
            betriebe.DependingItems = result;

            AddAll(result);
        }

        /// <summary>
        /// Wraps a form factory in an action; since every factory passed here calls a constructor,
        /// each tap builds a new form instead of reusing one.
        /// </summary>
        private ActionItem CreateActionItem(string name, Func<DokumentationsForm.Parameters, Form> create)
        {
            var item = new ActionItem(name);
            // The farms are read when the action is tapped, not when it is built, so the current
            // selection is used.
            item.Tapped += () => 
            {
                // The cast uses as, so any selected entry whose Data is not a Betrieb ends up as
                // null in the Betriebe list. An empty selection gives an empty list.
                var p = new DokumentationsForm.Parameters() 
                { 
                    Betriebe = betriebe.CurrentSelection.Select(i=> i.Data as Betrieb).ToList() 
                };
                ParentForm.Open(create(p));
            };
            return item;
        }
    }
}
