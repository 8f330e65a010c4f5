/*
 * Abstract base holding message, id, state and type; the constructor sets the first three, and
 * subclasses assign Type.
 */
using System;
using PerpetualEngine.Storage;

namespace ManagementBase {
	public abstract class Operation {

		public string Msg { get; set; }
		public string Id { get; set; }
		public OperationState State { get; set; }
		public OperationType Type { get; set; } 

		protected Operation (OperationState state, string id = null, string msg = null)
		{
			State = state;
			Id = id;
			Msg = msg;
		}
	}
}
