/*
 * Exposes the next publishable item that a source wants sent.
 */
namespace ManagementBase
{
    public interface IPublishingSource
    {
        IPublishableItem NextItemToSend { get; }
    }
}
