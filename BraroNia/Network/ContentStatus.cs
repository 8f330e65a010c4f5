/*
 * Per-device content states sent as numbers; Synchronized shares value 2 with Downloaded.
 */
namespace BraroNia.Network
{
    public enum ContentStatus
    {
        Uploaded = 1,
        Downloaded = 2,
        Removed = 3,
        Synchronized = Downloaded
    }
}
