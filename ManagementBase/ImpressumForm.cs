/*
 * Shows the imprint as a legal form whose body is the translated Impressum365 text, wrapped in the
 * base header and footer.
 */
using AppCore;
using AppCore.Diagnostics;
using AppCore.InputForm;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public class ImpressumForm : LegalForm
	{
		protected override string Body
		{
			get
			{
				return Translate.Impressum365;
			}
		}

		protected override string Source
		{
			get
			{
				return base.Source;
			}
		}

		public ImpressumForm (string name) : base (name)
		{
		}
	}
}
