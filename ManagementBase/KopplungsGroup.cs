/*
 * Coupling group with one action item that opens a reset form. The reset form holds the issue
 * reporting switch, a reset button and a footer hint. For demo and test backends the reset button
 * ends the coupling at once. For other backends it waits for the user to confirm an alert whose
 * question depends on the app variant. Reset deletes the issue tracking persistence and unhooks
 * the switch.
 */
using AppCore.InputForm;
using AppCore.IssueReporting;
using AppCore;
using ManagementBase.Backends;

namespace ManagementBase
{
    public class KopplungsGroup : GroupItem
    {
        IssueTrackingSwitch issueTrackingSwitch;
        protected ActionItem ActionItem;
        IssueTracking issueTracking;
        public Form ResetForm;

        public KopplungsGroup (IssueTracking issueTracking, string name, string resetButtonText, string hintText, string summary)
            : base (Translate.Kopplung)
        {
            this.issueTracking = issueTracking;
            ResetForm = new Form (Translate.Kopplung);

            issueTrackingSwitch = new IssueTrackingSwitch (issueTracking);
            ResetForm.Add (issueTrackingSwitch);
            ResetForm.Add (new HeadlineItem (""));
            var resetButton = new ButtonItem (resetButtonText);
            resetButton.Tapped += async () => {
                var backend = SharedManagementApp.Instance.DataCenter.ActiveBackend;
                // The backend is read when the button is tapped, not when the group is built.
                if (backend is DemoBackend || backend is TestBackend)
                {
                    MessageBus.ResetKopplung ();
                } else
                if (await SharedApp.Screen.ShowAlertMessage (Translate.Frage, AppVariant.ZALDETOR ? Translate.SollDieKopplungBeendetWerden : Translate.AbmeldenUndLokaleDatenLöschen, Translate.Ja, Translate.Nein).Confirmed()) {
                    MessageBus.ResetKopplung ();
                }
            };
            ResetForm.Add (resetButton);
            ResetForm.Add (new GroupItem ("") { Footer = hintText });

            // ParentForm is read on tap, so the group must belong to a form by then.
            ActionItem = new ActionItem (name, () => { ParentForm.Open (ResetForm); }, false);

            // Only null skips this. An empty string still turns on LongSummary, with an empty
            // summary.
            if (summary != null)
            {
                ActionItem.LongSummary = true;
                ActionItem.Summary = summary;
            }

            Add (ActionItem);
        }

        public virtual void Reset ()
        {
            issueTracking.DeletePersistence ();
            issueTrackingSwitch.Unregister ();
        }
    }

}
