/*
 * Base for groups that show the entries of an IBuchungsStore as dated action items. The
 * constructor binds the store's events to item add, update and remove, plus a title refresh. Init
 * fills in the entries that already exist. A tap opens the entry through the subclass, and a
 * failed open can lead to the entry being removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerpetualEngine.Storage;
using AppCore.InputForm;
using AppCore;
using static AppCore.InputForm.ItemSearchExtensions;
using PerpetualEngine;

namespace ManagementBase
{
	public abstract class UnsentGroup : DokumentationsGroup
	{
	    readonly IBuchungsStore store;

	    protected abstract void OpenBuchung(BuchungsState buchung, Form origin = null);

        protected abstract void InsertActionItem(BuchungsState buchung, ActionItem item);

	    protected UnsentGroup(string name, IBuchungsStore store) : base (name) {
	        this.store = store;
	        // Existing delegates are cleared first, so handlers bound by a group created earlier
	        // on the same store no longer fire.
	        store.ClearEventDelegates();
            store.Added += buchung => {
                AddActionItem(buchung);
                UpdateTitle();
            };
            store.Updated += buchung => {
                UpdateActionItem(buchung, FindActionItem(buchung) as ActionItemWithDate);
                UpdateTitle();
            };
            store.Removed += buchung => {
                RemoveItem(FindActionItem(buchung));
                UpdateTitle();
            };
            UpdateTitle();
        }

		public void Init() {
			// The constructor does not load existing entries, so Init must be called once; each
			// call adds a new item for every entry.
			foreach (BuchungsState buchung in Store)
				AddActionItem(buchung);
		}

		public override int DokumentationsCount() {
            return Store.Count();
		}

		protected IBuchungsStore Store { get { return store; } }

		protected void UpdateActionItem(BuchungsState buchung, ActionItemWithDate item) {
			item.Data = buchung;
			// The name is shortened to 26 characters. The running icon is set only for running
			// entries, and DraftGroup.Sort relies on it.
			item.Name = buchung.Name.Ellipsis(26);
            item.Summary = buchung.Summary;
            item.Date = buchung.Date;
			item.Icon = buchung.IsRunning ? AppIcon.start_task_dark : (char?)null;
		}

		public void UpdateActionItems() {
			foreach (ActionItemWithDate item in this.OfType<ActionItemWithDate>())
				UpdateActionItem(item.Data as BuchungsState, item);
		}

		protected void AddActionItem(BuchungsState buchung) {
			var item = new ActionItemWithDate(buchung.Name.Ellipsis(26));
			item.LongSummary = true;
			UpdateActionItem(buchung, item);
			item.Tapped += () => BuchungTapped(item, buchung);
			InsertActionItem(buchung, item);
		}

		async void BuchungTapped(ActionItemWithDate item, BuchungsState buchung) {
			try {
				// The entry to open comes from item.Data, which updates may have replaced, while
				// removal below uses the captured entry's Id.
				OpenBuchung(item.Data as BuchungsState, item.ParentForm);
			}
			catch(Exception) {
				// In debug builds the exception is rethrown. Otherwise, if the user confirms, the
				// entry is removed from the store, and the Removed handler then drops its item.
				if (We.Are.Debug)
					throw;
				// This is the production code
				else if (await SharedApp.Screen.ShowAlertMessage(Translate.OeffnenFehlgeschlagen, Translate.StammdatenNichtPassend, Translate.Ja, Translate.Nein).Confirmed())
					Store.Remove(buchung.Id);
			}
		}

		ActionItem FindActionItem(BuchungsState buchung) {
			// Matching is by Id; the result is null when no item carries that entry.
			return this.FindLeaf(i => i is ActionItem && i.Data != null && (i.Data as BuchungsState).Id == buchung.Id) as ActionItem;
		}
	}
}
