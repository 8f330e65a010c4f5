/*
 * Persists finished forms and serves as the publisher's source of items to send. Every Add or
 * Update starts publishing. When the publisher reports an item as published, its stored entry is
 * refreshed and the list is trimmed towards Limit. SentGroup reads the static Instance, so
 * Instance must be assigned before any SentGroup is built.
 */
using AppCore;
using PerpetualEngine.Storage;
using System.Linq;

namespace ManagementBase
{
    public class FinishedDocumentations : PersistentList<PublishableForm>,
        IPublishingSource
    {
        public static FinishedDocumentations Instance;
        private ContentPublisher publisher;

        public FinishedDocumentations(ContentPublisher publisher)
            : base("FinishedDocumentations") {
            this.publisher = publisher;
            // The source and the event handler are wired up before the first Publish, so publish
            // events raised by that call are already handled.
            publisher.Source = this;
            publisher.ItemPublished += OnItemPublished;
            publisher.Publish();
        }

        private void OnItemPublished(IPublishableItem i) {
            var id = (i as IIdentifiable).Id;
            // The entry is refreshed only if it is still in the list; ApplyLimit runs in either
            // case.
            if (Contains(id))
                Update(id);
            ApplyLimit();
        }

        public override void Add(PublishableForm s) {
            base.Add(s);
            Report.BusinessLogic(this, "storing new documentation '" + s.GetType().Name + "' with content type " + s.ContentType);
            publisher.Publish();
        }

        public override void Update(PublishableForm value) {
            base.Update(value);
            Report.BusinessLogic(this, "updating existing documentation '" + value.GetType().Name + "' with content type " + value.ContentType);
            publisher.Publish();
        }

        public IPublishableItem NextItemToSend => FindOldestUnsentItem();

        /// <summary>
        /// Only unsent items are candidates, items with problems first, then by last failed
        /// publishing time, oldest first. The parameter is not used.
        /// </summary>
        IPublishableItem FindOldestUnsentItem(bool returnProblematicalItems = false) {
            // Reverse matters only for ties, because the sorts are stable: among items with equal
            // problem flag and failure time, the one later in the list wins.
            return Reverse()
                .Where(i => !i.IsPublished)
                .OrderBy(i => !i.ProblemsDuringPublishing)
                .ThenBy(i => i.LastFaildPublishing)
                .FirstOrDefault();
        }

        public void ApplyLimit() {
            if (Count <= Limit)
                return;
            // Only the first Count - Limit entries are examined, and only the published ones among
            // them are removed. For example, with Count 35 and Limit 30, five entries are checked;
            // if two of them are unsent, 32 remain.
            Take(Count - Limit)
                .Where(f => f.IsPublished)
                .ToList().ForEach(f => Remove(f.Id));
        }

        static SimpleStorage Store { get => SimpleStorage.EditGroup("Preferences"); }
        public static int Limit {
            get {
                return 30;
            }
        }
    }
}
