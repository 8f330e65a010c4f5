/*
 * Switch item bound to the issue tracking approval. It starts from IsApproved and writes each
 * toggle back. After Unregister, toggles no longer change the approval.
 */
using AppCore.InputForm;
using AppCore.IssueReporting;
using AppCore;

namespace ManagementBase
{
    public class IssueTrackingSwitch : SelectableItem
    {
        IssueTracking issueTracking;
        public IssueTrackingSwitch (IssueTracking issueTracking) : base (AppCore.Translate.FehlerberichteSenden, SelectionStyle.Switch)
        {
            this.issueTracking = issueTracking;

            Selected = issueTracking.IsApproved;

            this.SelectionChanged += SwitchApproved;
        }

        void SwitchApproved (SelectableItem item)
        {
            issueTracking.IsApproved = item.Selected;
        }

        public void Unregister ()
        {
            SelectionChanged -= SwitchApproved;
        }
    }
}
