/*
 * A form whose OK action is exposed as a task, created fresh each time the form is entered. OK
 * completes the task with true, and leaving the form before that completes it with false.
 * AwaitConfirmation then calls OnConfirmed or OnCanceled for subclasses. OnOk and OnExit use the
 * completion source that OnEnter creates, so Enter must run first.
 */
using AppCore;
using AppCore.InputForm;
using System.Threading.Tasks;

namespace ManagementBase
{
    public class AbortableForm : Form
    {
        public Task<bool> Confirmation;
        TaskCompletionSource<bool> completer;

        public AbortableForm(string name) : base(name)
        {
            FormActionItems.Add(new ActionItem (AppCore.Translate.OK) { Tapped = OnOk, Icon = AppIcon.check_dark });
            Enter += OnEnter;
            Exit += OnExit;
        }

        void OnOk()
        {
            completer.SetResult(true);
            Close();
        }

        void OnEnter()
        {
            completer = new TaskCompletionSource<bool>();
            Confirmation = completer.Task;
            AwaitConfirmation();

        }

        void OnExit()
        {
            // OK may already have set the result, and a second SetResult on a TaskCompletionSource
            // throws InvalidOperationException.
            if (!completer.Task.IsCompleted)
                completer.SetResult(false);

            Confirmation = null;
        }

        public override string BackButtonText {
            get {
                return AppCore.Translate.Abbrechen;
            }
        }

        public async void AwaitConfirmation()
        {
            var confirmed =  await Confirmation;
            if(confirmed)
            {
                OnConfirmed();
            }
            else
            {
                OnCanceled();
            }
        }

        protected virtual void OnConfirmed()
        {
        }

        protected virtual void OnCanceled()
        {
        }
    }
}
