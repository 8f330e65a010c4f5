/*
 * Saves, checks for, restores and clears a stored Pairing.
 */
using BraroNia.Network;

namespace ManagementBase
{
    public interface IPairingPersistence
    {
        void Store(Pairing pairing);
        bool HasStoredPairing { get; }
        Pairing Restore();
        void Clear();
    }
}
