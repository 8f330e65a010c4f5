/*
 * Stores an on/off activation flag in a storage edit group named by the caller.
 */
using PerpetualEngine.Storage;

namespace ManagementBase
{
    public class BackendSettings
    {
        string editGroupKey;
        SimpleStorage storage;
        string activeKey = "IsActive";

        public BackendSettings (string editGroupKey)
        {
            this.editGroupKey = editGroupKey;
            this.storage = SimpleStorage.EditGroup (editGroupKey);
        }

        public bool IsActive {
            get { 
                // Any stored value counts as active, not only "true". Setting false deletes the
                // key through Reset, so true and false are never stored side by side.
                return storage.Get (activeKey) != null;
            }
            set {
                if (value)
                    storage.Put (activeKey, "true");
                else
                    Reset ();
            }
        }

        public void Reset ()
        {
            storage.Delete (activeKey);
        }
    }

    public class TestBackendSettings : BackendSettings
    {
        public TestBackendSettings () : base ("TestSettings") {}
    }
}
