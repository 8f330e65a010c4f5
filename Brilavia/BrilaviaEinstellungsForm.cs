/*
 * Builds the sort and group section of the settings page: three single-choice items for sort
 * field, sort direction and displayed group. Each item starts at the current DataRetriever value
 * and writes back to it when changed. Writing back goes through DataRetriever's static properties,
 * which persist the choice; for sort field and direction they also notify listeners so lists can
 * re-sort.
 */
using System.Collections.Generic;

using AppCore.InputForm;

using PerpetualEngine;

namespace Brilavia
{
    public class BrilaviaEinstellungsForm : ManagementBase.EinstellungsForm
    {
        SingleSelectionItem rindSortSelection;
        SingleSelectionItem rindSortDirSelection;
        SingleSelectionItem groupSelection;

        public BrilaviaEinstellungsForm()
        {
            AddRindSortierung();
            AddFinishedDocumentationLimit();
            AddKopplungsGroup();
            AddAboutThisApp();
        }

        void AddRindSortierung()
        {
            AddHeadline("Sortierung");

            // Each entry's data is the enum member's name, so the ValueChanged handler can turn it
            // back into the enum with ToEnum; the strings must match the enum members.
            List<SelectableItem> entries = new List<SelectableItem>();
            entries.Add(new SelectableItem("Nach Rufkennzeichen", DataRetriever.RindSortOption.ByRufkennzeichen.ToString()));
            entries.Add(new SelectableItem("Nach Namen", DataRetriever.RindSortOption.ByName.ToString()));
            entries.Add(new SelectableItem("Nach Ohrmarke", DataRetriever.RindSortOption.ByOhrmarke.ToString()));
            entries.Add(new SelectableItem("Nach Stallnummer", DataRetriever.RindSortOption.ByStallnummer.ToString()));

            rindSortSelection = new SingleSelectionItem("Tierkartei", entries);

            Add(rindSortSelection);

            // The stored value is selected before the handler is attached, so this initial
            // selection never writes back through the setter.
            rindSortSelection.Select(DataRetriever.RindSortierung.ToString());
            rindSortSelection.ValueChanged += (s) => DataRetriever.RindSortierung = (s.Data as string).ToEnum<DataRetriever.RindSortOption>();


            entries = new List<SelectableItem>();
            // These entries carry bool data rather than strings, and the handler below casts it
            // directly: false means ascending.
            entries.Add(new SelectableItem("aufsteigend", false));
            entries.Add(new SelectableItem("absteigend", true));

            rindSortDirSelection = new SingleSelectionItem("Reihenfolge", entries);
            rindSortDirSelection.Select(DataRetriever.RindSortDesc);

            Add(rindSortDirSelection);

            rindSortDirSelection.ValueChanged += (s) => DataRetriever.RindSortDesc = (bool)s.Data;

            entries = new List<SelectableItem>();
            entries.Add(new SelectableItem("Futtergruppe", DataRetriever.RinderGruppen.Futtergruppe.ToString()));
            entries.Add(new SelectableItem("Haltungsgruppe", DataRetriever.RinderGruppen.Haltungsgruppe.ToString()));

            groupSelection = new SingleSelectionItem("Gruppe", entries);
            groupSelection.Select(DataRetriever.RinderGruppe.ToString());

            Add(groupSelection);

            // Unlike sort field and direction, the group setter raises no change event; it only
            // persists a value that differs.
            groupSelection.ValueChanged += (item) => DataRetriever.RinderGruppe = (item.Data as string).ToEnum<DataRetriever.RinderGruppen>();
        }
    }
}
