/*
 * Mirrors FinishedDocumentations in a group by subscribing to its Added, Removed and Updated
 * events and rebuilding the title on each change. The static Instance must already exist when this
 * is constructed.
 */
using AppCore;
using AppCore.InputForm;
using System.Linq;

namespace ManagementBase
{
    public class SentGroup : DokumentationsGroup
    {
        public SentGroup()
            : base(Translate.LetzteBuchungen) {
            FinishedDocumentations.Instance.Added += Insert;
            FinishedDocumentations.Instance.Removed += Remove;
            FinishedDocumentations.Instance.Updated += OrganizeItems;
            UpdateTitle();
            // Inserting each form at position 0 reverses the stored order, so the last stored form
            // is shown on top.
            foreach (PublishableForm form in FinishedDocumentations.Instance)
                InsertItem(0, form);
        }

        public override int DokumentationsCount() {
            return FinishedDocumentations.Instance.Count;
        }

        private void Insert(PublishableForm form) {
            InsertItem(0, form);
            UpdateTitle();
        }

        private void Remove(int index, PublishableForm item) {
            RemoveItem(item);
            UpdateTitle();
        }

        void OrganizeItems(PublishableForm form) {
            Sort();
        }

        public override void Sort() {
            var items = Items.Cast<PublishableForm>().ToList();
            Clear();
            // False sorts first, so published forms come before unpublished ones; equal items keep
            // their order.
            items = items.OrderBy(item => !item.IsPublished).ToList();
            AddAll(items);
        }
    }
}
