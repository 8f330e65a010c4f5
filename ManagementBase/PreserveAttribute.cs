/*
 * Declares an attribute carrying one Conditional flag that can mark code elements.
 */
using System;

namespace ManagementBase
{
    public class PreserveAttribute : Attribute
    {
        public bool Conditional { get; set; }
    }
}
