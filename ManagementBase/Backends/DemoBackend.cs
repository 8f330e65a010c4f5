/*
 * Demo backend that loads bundled JSON test data instead of contacting a server. The connection
 * group button sets the demo flag and raises Authorized. StartRecurringUpdates then reads and
 * deserializes the asset into ManagementDataStash, runs the extra importers and extracts a Kartei
 * with the injected function. It raises the Stammdaten and Kartei hooks, waits for DataRetriever
 * data and calls AfterInitialImport. Progress is announced through MessageBus operation states,
 * and every publisher it creates only simulates sending.
 */
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System;

namespace ManagementBase.Backends
{
    public class DemoBackend : Backend
    {
        DemoBackendSettings settings;
        /// <summary>
        /// Turns the asset text into the management data. It is protected so that subclass imports
        /// can reuse it.
        /// </summary>
        protected Func<string, ManagementDataBase> deserialize;
        Func<ManagementDataBase, Task<Kartei>> extractKartei;

        public List<Action> AdditionalDataImporters = new List<Action>();

        public Action AfterInitialImport = () => { };

        public DemoBackend (
            Func<string, ManagementDataBase> deserialize,
            Func<ManagementDataBase, Task<Kartei>> extractKartei
        )
        {
            this.deserialize = deserialize;
            this.extractKartei = extractKartei;
            settings = new DemoBackendSettings ();
        }

        public override string Name {
            get { return "Demo"; }
        }

        /// <summary>
        /// Reads the named file from the Android assets of SharedApp.Context. Failures get a
        /// Details entry and are rethrown with "throw;", which keeps the original stack trace.
        /// </summary>
        protected string ReadDemoDataFromPlatformSpecificLocation (string filename)
        {
            try
            {
            
                using (StreamReader streamReader = new StreamReader (SharedApp.Context.Assets.Open (filename)))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (Java.IO.FileNotFoundException ex)
            {
                ex.Data ["Details"] = "The file " + filename + " is missing in Assets folder of your application.";
                throw;
            } catch (Exception e)
            {
                e.Data ["Details"] = "Could not load " + filename + ".";
                throw;
            }
        }

        protected virtual async Task ImportInitialStammdatenToStash ()
        {
            // File reading, deserializing and the importers run on a pool thread, not on the
            // caller's thread.
            await Task.Run (() =>
            {
                var data = ReadDemoDataFromPlatformSpecificLocation ("test-data.json");
                ManagementDataStash.Data = deserialize (data);

				Report.BusinessLogic (this, "importing test-data.json");

				// Importers run after Data is assigned, so they can build on it. They run in list
				// order on the same background thread.
				foreach (var importer in AdditionalDataImporters)
				{
					importer ();
				}

				Report.BusinessLogic (this, "additional imports completed");
			});
        }

        public override ContentPublisher CreatePublisher ()
        {
            return new DemoContentPublisher ();
        }

		public override ContentPublisher CreateStammdatenPublisher ()
		{
			return new DemoContentPublisher ();
		}

		public override ContentPublisher CreateArbeitszeitPublisher ()
		{
			return new DemoContentPublisher ();
		}

		public override ContentPublisher CreateAuftragsstatusPublisher ()
		{
			return new DemoContentPublisher ();
		}

		public override async void StartRecurringUpdates ()
        {
            // Both the stash data and the DataCenter's Kartei must be present to skip the import.
            // If either is missing, the whole sequence runs again.
            if (ManagementDataStash.Data != null && SharedManagementApp.Instance.DataCenter.Kartei != null)
            {
                // already initialized?
                return;
            }

            await Task.Delay (500);
            MessageBus.OperationStateChanged (new UpdateOperation (OperationState.GoingToStart, "DemoDaten", Translate.DemodatenWerdenGeladen));

            await ImportInitialStammdatenToStash ();

            var kartei = await LoadKartei ();

            // The Stammdaten hook fires before the Kartei hook. The Kartei is null when LoadKartei
            // had no data or no extractor.
            NewStammdatenAvailable (ManagementDataStash.Data);

            Report.BusinessLogic (this, "signaling NewKarteiAvailable");
            NewKarteiAvailable (kartei);

            // Polls every 20 ms on a pool thread. AfterInitialImport only runs once other code has
            // set DataRetriever.ManagementData.
            await Task.Run (delegate {
                while (DataRetriever.ManagementData == null)
                {
                    System.Threading.Thread.Sleep (20);
                }
            });
            AfterInitialImport ();

            Report.BusinessLogic (this, "operation finished: 'update'");
            MessageBus.OperationStateChanged (new UpdateOperation (OperationState.Finished, "DemoDaten", Translate.DemodatenWurdenGeladen));
        }
    
        public override GroupItem CreateConnectionGroup ()
        {
            var demoGroup = new GroupItem (Translate.Demo);
            var demoButton = new ButtonItem (Translate.DemoStarten);
            demoButton.Tapped += () =>
            {
                demoGroup.Header = Translate.LadeDemodaten;
                // The flag is set before Authorized is raised, so IsAuthorized already reads true
                // inside the handlers.
                settings.IsActive = true;
                Authorized ();
            };
            demoGroup.Add (demoButton);
            demoGroup.Header = Translate.StartenSieDenDemoModusUmDieseAppOhneKopplungZuTesten;
            return demoGroup;
        }

        public override bool IsAuthorized {
            get { return settings.IsActive; }
        }

        public override void Reset ()
        {
            settings.Reset();
            base.Reset ();
        }

        public override bool UpdateInProgress {
            get { return false; }
        }

        protected virtual async Task<Kartei> LoadKartei ()
        {
            // Returns null without calling the extractor when there is nothing to extract or no
            // extractor was given.
            if (ManagementDataStash.Data == null || extractKartei == null)
            {
                return null;
            }

            try
            { 
                return await extractKartei (ManagementDataStash.Data);
            } catch (Exception e)
            {
                // The Details note is added to the original exception, and the exception is
                // rethrown unchanged.
                e.Data ["Details"] = "Failed to load Kartei";
                throw;
            }
        }

        protected override KopplungsGroup CreateKopplungsGroup (AppCore.IssueReporting.IssueTracking issueTracking)
        {
            // The summary is an empty string, not null, so KopplungsGroup still sets LongSummary
            // and an empty summary.
            return new KopplungsGroup (issueTracking, Translate.DemoModus, Translate.BeendetDemoModus, Translate.BeendetDemoModus, "");
        }
    }
}
