/*
 * Base for groups listing planned documentations. Opening an entry tracks its edit form, removes
 * the planned entry from the store once the form is saved, and unhooks both handlers when the form
 * exits.
 */
using System.Collections.Generic;
using AppCore;
using AppCore.InputForm;

namespace ManagementBase
{
    public abstract class PlanbuchungsGroup : UnsentGroup
    {
        /// <summary>
        /// Only the most recently opened form and entry are kept; opening another one replaces
        /// them.
        /// </summary>
        DokumentationsForm form;
        BuchungsState buchung;

        protected PlanbuchungsGroup()
            : base(Translate.NeueAufträge, SharedManagementApp.Instance.Planbucher.PlannedDocumentations) {
        }

        protected override void OpenBuchung(BuchungsState buchung, Form origin) {
            form = buchung.CreateEditForm();
            this.buchung = buchung;
            form.Saved += OnDocumentationSaved;
            form.Exit += OnFormExit;
            ParentForm.Open(form);
        }

        void OnDocumentationSaved() {
            // Removing the entry raises the store's Removed event, which makes UnsentGroup drop
            // the item. The handler then detaches itself, so a second save removes nothing.
            Store.Remove(buchung.Id);
            form.Saved -= OnDocumentationSaved;
        }

        void OnFormExit() {
            form.Exit -= OnFormExit;
            form.Saved -= OnDocumentationSaved;
        }
    }
}
