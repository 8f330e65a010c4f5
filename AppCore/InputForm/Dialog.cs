using System.Threading.Tasks;

namespace AppCore.InputForm
{
	/// <summary>
	/// A yes or no result that can be awaited through Confirmed, which completes exactly once.
	/// </summary>
	public class Dialog : IDialog
	{
		TaskCompletionSource<bool> completion;

		public Dialog()
		{
			completion = new TaskCompletionSource<bool>();
		}

		/// <summary>
		/// The dialog is confirmed.
		/// </summary>
		public virtual void Confirm()
		{
			// TrySetResult means that only the first of Confirm, Deny or Cancel counts; later
			// calls are ignored.
			completion.TrySetResult(true);
		}

		/// <summary>
		/// The dialog is denied or otherwise cancelled. Subclasses can override this for special cases.
		/// </summary>
		public virtual void Deny()
		{
			completion.TrySetResult(false);
		}

		/// <summary>
		/// The dialog is cancelled. This can be different from a denial with the <see cref="Deny"/> method.
		/// </summary>
		public virtual void Cancel()
		{
			// Awaiting Confirmed after a cancel throws TaskCanceledException instead of returning
			// false.
			completion.TrySetCanceled();
		}

		public Task<bool> Confirmed()
		{
			return completion.Task;
		}

		/// <summary>
		/// Goes through the virtual methods, so subclass overrides still apply.
		/// </summary>
		public void SetResult(bool isConfirmed)
		{
			if (isConfirmed)
			{
				Confirm();
			}
			else
			{
				Deny();
			}
		}
	}
}
