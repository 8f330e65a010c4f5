/*
 * Backend for tests. Authorization is a flag in the given settings, switched on by the "Test
 * starten" button, and management data is injected by hand through SetManagementData. The
 * documentation publisher is one shared TestContentPublisher exposed for inspection, while each
 * other factory call makes a fresh one. Injected data is announced as new master data followed by
 * a finished update operation, but only while authorized.
 */
using System;
using AppCore;
using AppCore.InputForm;
using ManagementBase;
using ManagementBase.Data;

namespace ManagementBase.Backends
{
    public class TestBackend : Backend
    {
        public TestContentPublisher DocumentationPublisher { get; private set; }
        private TestBackendSettings settings;

        public TestBackend(TestBackendSettings testBackendSettings)
        {
            settings = testBackendSettings;
            DocumentationPublisher = new TestContentPublisher();
        }

        public override ContentPublisher CreatePublisher()
        {
            // Returns the same instance on every call, so tests can read its LastPublishedContent
            // afterwards.
            return DocumentationPublisher;
        }

        public override ContentPublisher CreateStammdatenPublisher()
        {
            return new TestContentPublisher();
        }

        public override ContentPublisher CreateArbeitszeitPublisher()
        {
            return new TestContentPublisher();
        }

        public override ContentPublisher CreateAuftragsstatusPublisher()
        {
            return new TestContentPublisher();
        }

        public override void StartRecurringUpdates()
        {
            // Throws if no data was injected first; otherwise nothing recurring is started.
            if (ManagementDataStash.Data == null)
            {
                throw new Exception("no ManagementData set for TestBackend");
            }
        }

        public void SetManagementData(ManagementDataBase data)
        {
            ManagementDataStash.Data = data;
            // Before authorization the data is only stored, with no notification.
            if (IsAuthorized)
            {
                NotifyAboutNewStammdatenInCache();
            }
        }

        public override GroupItem CreateConnectionGroup()
        {
            var group = new GroupItem("Test Backend");
            group.Add(new ButtonItem("Test starten", () =>
            {
                settings.IsActive = true;
                Authorized();
            }));
            return group;
        }

        public override string Name => "TestBackend";

        private void NotifyAboutNewStammdatenInCache()
        {
            NewStammdatenAvailable(ManagementDataStash.Data);
            // Follows the master-data notification with a finished "update" operation flagged
            // UpdateAvailable.
            MessageBus.OperationStateChanged(new UpdateOperation(OperationState.Finished, "update", "finished")
            {
                UpdateAvailable = true
            });
        }


        public override bool IsAuthorized => settings.IsActive;

        public override void Reset()
        {
            base.Reset();
            settings.Reset();
        }

        public override bool UpdateInProgress => false;

        protected override KopplungsGroup CreateKopplungsGroup(AppCore.IssueReporting.IssueTracking issueTracking)
        {
            return new KopplungsGroup(issueTracking, 
                Translate.ZuletztAktualisiertAm, Translate.Zurücksetzen, "", LastStammdatenUpdate.ToString());
        }
    }
}
