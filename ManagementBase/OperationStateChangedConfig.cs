/*
 * Describes a filter-and-callback subscription for operation state changes. Every builder method
 * returns a memberwise copy, so the original stays unchanged and calls chain, as in
 * IsFinished().IsDownload().Execute(action). State and Type accumulate by bitwise OR. HasStateOf,
 * HasTypeOf and HasIdOf test an operation against the filter, where zero or null means "match
 * any". UnregisterOnReset starts true, and DoNotUnregisterOnReset turns it off on a copy.
 */
using System;
using PerpetualEngine.Storage;

namespace ManagementBase {

	public class OperationStateChangedConfig {
		public object Receiver { get; set; }
		public OperationType Type { get; set; }
		public string Id { get; set; }
		public OperationState State { get; set; }
		public Action<Operation> Action { get; set; }
		public bool UnregisterOnReset { get; set; } = true;

		OperationStateChangedConfig Clone ()
		{
			// The copy is shallow: Receiver and Action references are shared with the source.
			return this.MemberwiseClone () as OperationStateChangedConfig;
		}

		OperationStateChangedConfig AddState (OperationState state)
		{
			OperationStateChangedConfig o = Clone ();
			o.State |= state;
			return o;
		}

		public OperationStateChangedConfig IsGoingToStart ()
		{
			return AddState (OperationState.GoingToStart);
		}

		public OperationStateChangedConfig IsError ()
		{
			return AddState (OperationState.Error);
		}

		public OperationStateChangedConfig IsFinished ()
		{
			return AddState (OperationState.Finished);
		}

		public bool HasStateOf (Operation o)
		{
			// HasFlag succeeds when every bit of the operation's state is set in the filter. For
			// example, a filter of GoingToStart | Finished matches an operation in Finished.
			return State == 0 || State.HasFlag (o.State);
		}

		OperationStateChangedConfig AddType (OperationType type)
		{
			OperationStateChangedConfig o = Clone ();
			o.Type |= type;
			return o;
		}

		public OperationStateChangedConfig IsUpdate ()
		{
			return AddType (OperationType.Update);
		}

		public OperationStateChangedConfig IsDownload ()
		{
			return AddType (OperationType.Download);
		}

		public OperationStateChangedConfig IsImport ()
		{
			return AddType (OperationType.Import);
		}

		public bool HasTypeOf (Operation o)
		{
			// The same rule applies as for states: an empty Type accepts every operation type.
			return Type == 0 || Type.HasFlag (o.Type);
		}

		public OperationStateChangedConfig IsForId (string id)
		{
			OperationStateChangedConfig o = Clone ();
			o.Id = id;
			return o;
		}

		public bool HasIdOf (Operation o)
		{
			// A null Id accepts operations with any id.
			return Id == null || Id == o.Id;
		}

		public OperationStateChangedConfig Execute (Action<Operation> action)
		{
			OperationStateChangedConfig o = Clone ();
			o.Action = action;
			return o;
		}

		public OperationStateChangedConfig DoNotUnregisterOnReset ()
		{
			OperationStateChangedConfig o = Clone ();
			o.UnregisterOnReset = false;
			return o;
		}
	}

}
