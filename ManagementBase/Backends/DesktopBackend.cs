/*
 * A Backend paired with a desktop program. It owns a fetcher for management data, a pairing
 * controller on the given channel, and an optional converter that turns the stashed management
 * data into a Kartei. The constructor subscribes to finished "ManagementData" imports so that each
 * completed import re-extracts the Kartei, then restores any stored pairing. All four publisher
 * kinds are DesktopContentPublisher instances sharing one ConnectionInformation. Authorization
 * follows the pairing state.
 */
using System;
using System.Threading.Tasks;
using AppCore;
using AppCore.InputForm;
using BraroNia.Network;
using ManagementBase;
using ManagementBase.Data;

namespace ManagementBase.Backends
{
    public class DesktopBackend : Backend
    {
        public ManagementDataFetcher Fetcher { get; private set; }
        public PairingController PairingController;
        Func<ManagementDataBase, Task<Kartei>> karteiExtractor;

        /// <summary>
        /// One instance shared by every publisher this backend creates.
        /// </summary>
        private ConnectionInformation connectionInformation = new ConnectionInformation();
        private string kopplungsAnleitung;

        public DesktopBackend(string channel, ManagementDataFetcher fetcher, Func<ManagementDataBase, Task<Kartei>> karteiExtractor, string kopplungsAnleitung)
        {
            this.karteiExtractor = karteiExtractor;
            this.kopplungsAnleitung = kopplungsAnleitung;
            Fetcher = fetcher;

            MessageBus.Register(new OperationStateChangedConfig
            {
                Id = "ManagementData",
                UnregisterOnReset = false
            }.IsImport().IsFinished().Execute(o =>
           {
               // Extraction needs both stash data and an extractor; with a null extractor this
               // backend never produces a Kartei itself.
               if (ManagementDataStash.Data != null && karteiExtractor != null)
               {
                   ExtractKartei();
               }
           }));

            PairingController = new PairingController(channel);
            PairingController.PairingPersistence = new PairingPersistence();
            if (PairingController.HasStoredPairing)
            {
                PairingController.RestorePairing();
            }
        }

        public override string Name => "AGR.NET";

        public override ContentPublisher CreatePublisher()
        {
            return new DesktopContentPublisher(connectionInformation);
        }

        public override ContentPublisher CreateStammdatenPublisher()
        {
            return new DesktopContentPublisher(connectionInformation);
        }

        public override ContentPublisher CreateArbeitszeitPublisher()
        {
            return new DesktopContentPublisher(connectionInformation);
        }

        public override ContentPublisher CreateAuftragsstatusPublisher()
        {
            return new DesktopContentPublisher(connectionInformation);
        }

        public override void DataLoaded(Kartei loadedKartei)
        {
            // True only when no Kartei was loaded, an extractor exists and stash data is present,
            // so the Kartei is rebuilt from that data.
            if (NeedToUpgradeFromOldDataFormat(loadedKartei))
            {
                // Not awaited, so the Kartei arrives later; ExtractKartei reports its own errors.
                ExtractKartei();
            }
        }

        public override void StartRecurringUpdates()
        {
            Fetcher.StartRecurringUpdates(false);
        }

        public override GroupItem CreateConnectionGroup()
        {
            return new DesktopConnectionGroup(this, kopplungsAnleitung);
        }

        /// <summary>
        /// Authorization is derived entirely from whether the pairing controller holds a pairing.
        /// </summary>
        public override bool IsAuthorized => PairingController.HasPairing;

        public override void Reset()
        {
            // Pairing is dropped and updates stop before the base reset runs.
            PairingController.ClearPairing();
            Fetcher.StopRecurringUpdates();
            base.Reset();
        }

        public override bool UpdateInProgress => Fetcher.UpdateInProgress;

        private bool NeedToUpgradeFromOldDataFormat(Kartei loadedKartei)
        {
            return karteiExtractor != null && loadedKartei == null && ManagementDataStash.Data != null;
        }

        private async Task ExtractKartei()
        {
            // Kartei conversion finishes before either notification, so master data and Kartei are
            // announced together. No caller awaits this, so a failure is reported here.
            try
            {
                var karteiNew = await karteiExtractor(ManagementDataStash.Data);
                NewStammdatenAvailable(ManagementDataStash.Data);
                NewKarteiAvailable(karteiNew);
            }
            catch (Exception e)
            {
                // Errors from the extractor or from either notification end here as a warning and
                // are not rethrown.
                Report.Warning("DesktopBackend.ExtractKartei", e);
            }
        }

        public override async Task<string> Refresh()
        {
            // Passes the fetcher's result string through unchanged.
            return await Fetcher.Refresh();
        }

        protected override KopplungsGroup CreateKopplungsGroup(AppCore.IssueReporting.IssueTracking issueTracking)
        {
            // The last update time is turned into text once, when the group is created.
            return new KopplungsGroup(issueTracking, 
                Translate.ZuletztAktualisiertAm, Translate.Zurücksetzen, Translate.LöschtLokaleDatenUndKopplung, LastStammdatenUpdate.ToString());
        }
    }
}
