/*
 * Lists open documentations, keeps running ones at the top and inserts new entries at position 0.
 * A tapped entry's edit form is opened only when the form it came from is still in the screen
 * history; otherwise an alert is shown instead.
 */
using AppCore;
using AppCore.InputForm;
using System.Linq;

namespace ManagementBase
{
    public class DraftGroup : UnsentGroup
    {
        public DraftGroup()
            : base(
                Translate.OffeneAufträgeBuchung,
                SharedManagementApp.Instance.OpenDocumentations)
        { }

        public override void Sort() {
            var items = Items.ToList();
            Clear();
            // OrderBy on a bool puts false first, so items showing the running icon (set in
            // UnsentGroup.UpdateActionItem) come first. Because the sort is stable, the remaining
            // items keep their relative order.
            items = items.OrderBy(item => (item as ActionItem).Icon != AppIcon.start_task_dark).ToList();
            AddAll(items);
        }

        protected override void OpenBuchung(BuchungsState buchung, Form origin = null) {
            // Without an explicit origin, the group's parent form is used.
            origin = origin ?? ParentForm;
            var form = buchung.CreateEditForm();
            Report.UIFlow(this, $"opening {form?.GetType()?.Name} on {origin?.GetType()?.Name} while history is {SharedApp.Screen.History?.ToString()}");
            if (SharedApp.Screen.History.Contains(origin))
                origin.Open(form);
            else
                SharedApp.Screen.ShowAlertMessage(origin?.GetType()?.Name + " is not in current History", "This seems only to happen with ISO machine handling");
        }

        protected override void InsertActionItem(BuchungsState buchung, ActionItem item) {
            InsertItem(0, item);
        }
    }
}
