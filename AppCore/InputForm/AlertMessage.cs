/*
 * Holds the text and button labels of an alert, plus the TaskCompletionSource through which the
 * chosen button is reported. ToString renders it as a plain-text block.
 */
using System.Threading.Tasks;

namespace AppCore.InputForm
{
	public class AlertMessage
	{
		public string Title{ get; private set;}
		public string Message{ get; private set;}
		public string PositiveButton{ get; private set;}
		public string NegativeButton{ get; private set;}
		public TaskCompletionSource<bool> Completion{ get; set;}

		public AlertMessage (string title, string message, string positiveButton, string negativeButton, TaskCompletionSource<bool> completion)
		{
			this.Title = title;
			this.Message = message;
			this.PositiveButton = positiveButton;
			this.NegativeButton = negativeButton;
			this.Completion = completion;
		}
		/// <summary>
		/// In this single-button form the positive button is the translated OK and NegativeButton
		/// stays null, so ToString leaves out the second bracket.
		/// </summary>
		public AlertMessage (string title, string message, TaskCompletionSource<bool> completion)
		{
			this.Title = title;
			this.Message = message;
			this.PositiveButton = Translate.OK;
			this.Completion = completion;
		}

		public override string ToString ()
		{
			string msg = string.Format ("*** {0} ***\n\"{1}\"\n[{2}]", Title, Message, PositiveButton);

			if (NegativeButton != null)
				msg += string.Format (" [{0}]", NegativeButton);

			return msg;
		}
	}
}
