/*
 * Flag states of an operation; Finished_Error combines Finished and Error into the value 6.
 */
using System;

namespace ManagementBase
{
    [Flags]
    public enum OperationState
    {
        None = 0,
        GoingToStart = 1,
        Finished = 2,
        Error = 4,
        Finished_Error = Finished | Error
    }
}
