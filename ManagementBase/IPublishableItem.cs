/*
 * An item with typed content to publish, plus a published flag and the time and flag of failed
 * publishing attempts.
 */
using System;

namespace ManagementBase
{
    public interface IPublishableItem
    {
        string ContentType { get; }
        string Content { get; }
        bool IsPublished { get; set; }
        DateTime LastFaildPublishing { get; set; }
        bool ProblemsDuringPublishing { get; set; }
    }
}
