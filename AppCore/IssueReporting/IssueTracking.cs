/*
 * Gates an issue tracker behind a user approval flag kept in a persistence object. Init hands the
 * stored approval to the tracker. Setting IsApproved both stores the value and enables or disables
 * the tracker, and TrackWarning forwards only while approval is stored.
 */
namespace AppCore.IssueReporting
{
    using System;

    public class IssueTracking
    {
        IIssueTrackingPersistence issueTrackingPersistence;
        Tracker tracker;

        public IssueTracking(Tracker tracker, IIssueTrackingPersistence issueTrackingPersistence)
        {
            this.tracker = tracker;
            this.issueTrackingPersistence = issueTrackingPersistence;
        }

        public void Init(string apiKey) => tracker.Init(apiKey, IsApproved);

        public void TrackWarning(Exception e)
        {
            if (IsApproved)
            {
                tracker.TrackWarning(e);
            }
        }

        public bool IsApproved
        {
            get => issueTrackingPersistence.Value;
            // Writes the store before toggling the tracker, so both agree after each set.
            set
            {
                issueTrackingPersistence.Value = value;
                tracker.Enabled = value;
            }
        }

        public void DeletePersistence() => issueTrackingPersistence.Delete();
    }
}
