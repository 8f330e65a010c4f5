/*
 * Operation marked as Import that carries an arbitrary payload assigned by its caller.
 */
using System;
using PerpetualEngine.Storage;

namespace ManagementBase {

	public class ImportOperation : Operation {

		public object Data { get; set; }

		public ImportOperation(OperationState state, string id, string msg = "") : base(state, id, msg) {
			this.Type = OperationType.Import;
		}
	}
}
