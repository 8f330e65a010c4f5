/*
 * A stored boolean Value for issue tracking, which Delete removes.
 */
namespace AppCore.IssueReporting
{
    public interface IIssueTrackingPersistence
    {
        bool Value { get; set; }
        void Delete();
    }
}
