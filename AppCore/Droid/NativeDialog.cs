/*
 * Shows a modal Android alert dialog on the current activity and routes its buttons to the base
 * dialog's confirm and deny handling. When there is no current activity, the constructor returns
 * before building anything and the dialog field stays null. The overrides then only forward to the
 * base class, because each uses a null-conditional call on the field.
 */
using Android.App;
using Android.Content;
using AppCore.InputForm;

namespace AppCore.Droid
{
    public class NativeDialog : AppCore.InputForm.Dialog
    {
        private AlertDialog dialog;

        public NativeDialog(string title, string message, string positiveButton, string negativeButton)
        {
            if (SharedApp.CurrentActivity == null)
                return;

            var builder = new AlertDialog.Builder(SharedApp.CurrentActivity)
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(positiveButton, (sender, args) =>
                {
                    base.Confirm();
                });

            // A null negative label yields a dialog with only the positive button.
            if(negativeButton != null)
            {
                builder.SetNegativeButton(negativeButton, (sender, args) =>
                {
                    Deny();
                });
            }

            dialog = builder.Show();
            // Not cancelable, so the back key cannot dismiss it; it closes only through a button
            // or the overrides below.
            dialog.SetCancelable(false);
        }

        public override void Cancel()
        {
            // Closes the native dialog first, when one exists, and then runs the base cancel
            // logic.
            dialog?.Cancel();
            base.Cancel();
        }

        public override void Confirm()
        {
            // Clicking the positive button closes the dialog; its handler completes the base dialog,
            // not this Confirm, so the two do not call each other.
            dialog?.GetButton((int)DialogButtonType.Positive).PerformClick();
            base.Confirm();
        }

        public override void Deny()
        {
            dialog?.Dismiss();
            base.Deny();
        }
    }
}
