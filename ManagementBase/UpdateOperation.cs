/*
 * Operation marked as Update, with a message that defaults to empty.
 */
using System;

namespace ManagementBase {

	public class UpdateOperation : UpdateAvailableOperation {

		public UpdateOperation(OperationState state, string id, string msg = "") : base(state, id, msg) {
			this.Type = OperationType.Update;
		}
	}
}
