/*
 * Abstract TightGroup base that keeps the name given at construction so UpdateTitle can restore
 * Name, and that requires subclasses to report a documentation count.
 */
using AppCore;
using AppCore.InputForm;
using ManagementBase;
using ManagementBase.Data;

namespace ManagementBase {
	public abstract class DokumentationsGroup: TightGroup {
		readonly string title;

		public abstract int DokumentationsCount ();

		protected DokumentationsGroup (string name): base (name) {
			this.title = name;
		}

		protected void UpdateTitle () {
			this.Name = title;
		}
	}
}
