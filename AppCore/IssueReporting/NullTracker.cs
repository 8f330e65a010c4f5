/*
 * A tracker that sends nothing; it only keeps Enabled, taken from the approval passed to Init.
 */
using System;

namespace AppCore.IssueReporting
{
    public class NullTracker : Tracker
    {
        public override bool Enabled { get; set; }

        public override void EnableDebugging() { }

        public override void Init(string apiKey, bool isApproved) => Enabled = isApproved;

        public override void TrackWarning(Exception e) { }
    }
}
