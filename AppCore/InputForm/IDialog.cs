/*
 * Dialog handle: await Confirmed for the boolean answer, or call Cancel.
 */
using System.Threading.Tasks;

namespace AppCore.InputForm
{
	public interface IDialog
	{
		Task<bool> Confirmed();
		void Cancel();
	}
}
