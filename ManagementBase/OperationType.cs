/*
 * Flag kinds of operation that can be combined bitwise: Download, Import and Update.
 */
using System;

namespace ManagementBase
{
    [Flags]
    public enum OperationType
    {
        None = 0,
        Download = 1,
        Import = 2,
        Update = 4
    }
}
