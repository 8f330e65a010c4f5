/*
 * Stores the crash-report approval as a bool in a named SimpleStorage group. Reads return the
 * constructor's default until a value is put, and again after Delete removes the key.
 */
using PerpetualEngine.Storage;

namespace AppCore.IssueReporting
{
    public class IssueTrackingPersistence : IIssueTrackingPersistence
    {
        const string editGroupKey = "CrashReportPermission";
        const string approvedKey = "CrashReportApproved";
        private readonly SimpleStorage storage;
        private readonly bool _defaultValue;

        public IssueTrackingPersistence(bool defaultValue)
        {
            _defaultValue = defaultValue;
            storage = SimpleStorage.EditGroup(editGroupKey);
        }

        public bool Value
        {
            get => storage.Get<bool>(approvedKey, _defaultValue);
            set => storage.Put(approvedKey, value);
        }

        public void Delete() => storage.Delete(approvedKey);
    }
}
