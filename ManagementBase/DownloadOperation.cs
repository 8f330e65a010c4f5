/*
 * Operation that marks itself as a Download and carries the HTTP status code of the transfer.
 */
using System;
using System.Net;
using PerpetualEngine.Storage;

namespace ManagementBase {

	public class DownloadOperation : UpdateAvailableOperation {

		public HttpStatusCode StatusCode;

		public DownloadOperation(OperationState state, string id = null, string msg = null) : base(state, id, msg) {
			this.Type = OperationType.Download;
		}
	}
}
