/*
 * Base with four empty virtual hooks; subclasses override the ones they need, and the rest do
 * nothing.
 */
using ManagementBase.Data;

namespace ManagementBase {
	public class NewStammdatenCache {
		public virtual void Apply (ManagementDataBase data) { }

		public virtual void RewriteIds () { }

		public virtual void DeleteNotExistingRessources (ManagementDataBase data) { }

		public virtual void UpdateBuchungen () { }
	}
}
