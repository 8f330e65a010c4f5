/*
 * Abstract operation with a nullable flag for whether an update is available; null means not yet
 * determined.
 */
using PerpetualEngine.Storage;
using ManagementBase.Backends;

namespace ManagementBase {
	public abstract class UpdateAvailableOperation : Operation {

		public bool? UpdateAvailable { get; set; }

		public UpdateAvailableOperation (OperationState state, string id = null, string msg = null) : base(state, id, msg) { }
	}
}
