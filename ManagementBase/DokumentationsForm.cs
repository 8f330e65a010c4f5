/*
 * Base for editable documentation forms that keep their in-progress booking state as a draft and
 * can either send it or discard it. When open documentations exist, entering the form hooks Show
 * and Hide. The state is snapshotted as JSON on the first show, and on each later show or hide it
 * is saved as a draft if its JSON differs. Exiting removes the saving handlers. Send validates,
 * builds a PublishableForm for FinishedDocumentations and then discards the draft. Subclasses
 * supply OffeneBuchung, UpdateOpenDocumentation, validation and the publishable form.
 */
using System;
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;
using Newtonsoft.Json;

namespace ManagementBase
{
    public abstract class DokumentationsForm : Form
    {
        /// <summary>
        /// JSON of OffeneBuchung taken at the first show after entering; SaveDraft stores nothing
        /// while the current JSON still equals it.
        /// </summary>
        string initialOffeneBuchung;

        protected DokumentationsForm(string name)
            : base(name)
        {
            if(SharedManagementApp.Instance.OpenDocumentations != null)
            {
                Enter += () =>
                         {
                             // Subscribed before SaveDraft, so the snapshot is taken first and
                             // that first show's SaveDraft finds no change.
                             Show += SetInitialBuchungsState;
                             Hide += SaveDraft;
                             Show += SaveDraft;
                         };
            }

            Exit += () =>
                    {
                       Hide -= SaveDraft;
                       Show -= SaveDraft;
                    };
            
            SendActionItem = new ActionItem(Translate.Senden, Send) { Icon = AppIcon.check_dark };
            FormActionItems.Add(SendActionItem);
        }

        void SetInitialBuchungsState()
        {
            initialOffeneBuchung = JsonConvert.SerializeObject(OffeneBuchung);
            // Unsubscribes itself so later shows keep comparing against this first snapshot.
            Show -= SetInitialBuchungsState;
        }

        /// <summary>
        /// Cleared by Discard so a form that is being closed is not written back as a draft.
        /// </summary>
        public bool ShouldBeSaved = true;

        public virtual void SaveDraft()
        {
            if (DataRetriever.ManagementData == null)
            {
                return;
            }
            if (!ShouldBeSaved)
            {
                return;
            }
            // Runs before the null and change checks so subclasses can bring OffeneBuchung up to
            // date before it is compared.
            UpdateOpenDocumentation();
            
            if (OffeneBuchung == null)
            {
                return;
            }

            var currentBuchungsState = JsonConvert.SerializeObject(OffeneBuchung);
            if (initialOffeneBuchung == currentBuchungsState)
            {
                return;
            }

            SharedManagementApp.Instance.OpenDocumentations.Put(OffeneBuchung);

            // Raised only after a changed state has actually been stored.
            Saved();
        }

        public event Action Saved = () => {};

        public override int? GetLogoResourceId()
        {
            return Droid.Resource.Drawable.dokumentation_aktiv;
        }

        protected void AddDeleteAction()
        {
            FormActionItems.Add(new ActionItem(Translate.BuchungVerwerfen, Discard, false) { Icon = AppIcon.delete });
        }

        protected ActionItem SendActionItem { get; set; }

        protected virtual void Send()
        {
            if (!ValidateForSending())
            {
                return;
            }
            UpdateOpenDocumentation();
            var publishableForm = CreateFormToPublish();
            FinishedDocumentations.Instance.Add(publishableForm);
            // Closes the form and removes the draft, since the content is now held by
            // FinishedDocumentations.
            Discard();

            SharedApp.Analytics.TrackEvent("documentation", "finished");
        }

        public virtual void Discard()
        {
            // Unhooked and ShouldBeSaved cleared before TryClose, so the hide caused by closing
            // does not store the draft again just before it is removed.
            Hide -= SaveDraft;
            ShouldBeSaved = false;
            TryClose();

            if (OffeneBuchung != null)
            {
                SharedManagementApp.Instance.OpenDocumentations.Remove(OffeneBuchung.Id);
            }
        }

        /// <summary>
        /// Null by default, which makes SaveDraft and Discard skip any stored draft.
        /// </summary>
        protected virtual BuchungsState OffeneBuchung => null;

        protected virtual void UpdateOpenDocumentation()
        {}

        protected abstract PublishableForm CreateFormToPublish();
        protected abstract bool ValidateForSending();
    }
}
