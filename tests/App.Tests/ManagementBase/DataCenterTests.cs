/*
 * Checks how the data center activates backends: it picks the first authorized backend in its
 * list, resets the rest, and wires up its publishers. Reset is checked to clear the backend, the
 * master data, the stored file and the publishers, and to bring back the pairing form. A later
 * authorization is checked to re-activate the backend and to stop the previous activation's
 * publishers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.StandIn;
using App.Tests.Jobs;
using ManagementBase;
using ManagementBase.Backends;
using ManagementBase.Data;
using Xunit;

namespace App.Tests.Management
{
    [Collection("SharedApp")]
    public class DataCenterTests
    {
        /// <summary>Offers the publisher one documentation and tells whether it was published.</summary>
        static bool Publishes(ContentPublisher publisher)
        {
            // One fresh documentation is wrapped in a source that offers it until it is published.
            var doc = new PublishableForm("D", new DokumentationBase(), "");
            publisher.Source = new OneDocumentation(doc);
            // Publishing runs on the emulator thread and has finished when Run returns, so the
            // flag can be read at once.
            Emulator.Run(publisher.Publish);
            return doc.IsPublished;
        }

        sealed class OneDocumentation : IPublishingSource
        {
            readonly IPublishableItem doc;
            public OneDocumentation(IPublishableItem doc) { this.doc = doc; }
            /// <summary>
            /// Returning null once the item is published tells the publisher there is nothing more
            /// to send.
            /// </summary>
            public IPublishableItem NextItemToSend => doc.IsPublished ? null : doc;
        }

        [Fact]
        public async Task ActivatesTheFirstAuthorizedBackendResettingTheOthersAndResetClearsEverything()
        {
            using (new AppSession(demo: false))
            {
                var persistence = new DataPersistenceDroid(Emulator.Application) { DeserializeStammdaten = SharedManagementApp.Instance.ManagementDataDeserializer };
                // Stored master data lets initialization finish without a pairing form.
                persistence.StoreStammdaten("{}");
                var test = new TestBackend(new TestBackendSettings());
                var demo = new DemoBackend(null, null);
                // Both backends are marked active. The test backend comes first in the list, so it
                // is the one that ends up active.
                new TestBackendSettings().IsActive = true;
                new DemoBackendSettings().IsActive = true;
                var dataCenter = new DataCenter(new List<Backend> { test, demo }, persistence);
                var resets = 0;
                dataCenter.ResetComplete += () => resets++;

                Assert.Null(await dataCenter.InitializeWithForm());
                Assert.Same(test, dataCenter.ActiveBackend);
                Assert.True(dataCenter.IsInitCompleted);
                Assert.NotNull(ManagementDataStash.Data);
                Assert.Same(test.DocumentationPublisher, dataCenter.ContentPublisher);
                // Activating the first backend resets the demo backend's authorization.
                Assert.False(demo.IsAuthorized);
                var publishers = new[] { dataCenter.StammdatenPublisher, dataCenter.ArbeitszeitPublisher };
                Assert.All(publishers, p => Assert.True(Publishes(p)));

                dataCenter.Reset();
                // After the reset the same publisher objects no longer publish.
                Assert.All(publishers, p => Assert.False(Publishes(p)));
                Assert.Equal(1, resets);
                Assert.Null(dataCenter.ActiveBackend);
                Assert.False(dataCenter.IsInitCompleted);
                Assert.False(test.IsAuthorized);
                Assert.Null(ManagementDataStash.Data);
                Assert.False(persistence.HasStoredFile(DataPersistenceBase.StammdatenFilename));
                // After the reset, initialization returns the pairing form instead of null.
                Assert.IsType<KopplungsForm>(await Emulator.Run(() => dataCenter.InitializeWithForm()));

                // Authorizing later (the connection group's button) activates that backend.
                test.SetManagementData(SharedManagementApp.Instance.ManagementDataDeserializer("{}"));
                new TestBackendSettings().IsActive = true;
                Emulator.Run(() => test.Authorized());
                Assert.True(Emulator.WaitFor(() => dataCenter.IsInitCompleted, TimeSpan.FromSeconds(5)));
                Assert.Same(test, dataCenter.ActiveBackend);

                // Activated again, the earlier activation's publishers stop.
                publishers = new[] { dataCenter.StammdatenPublisher, dataCenter.ArbeitszeitPublisher };
                Emulator.Run(() => test.Authorized());
                // A new master-data publisher shows that the second activation has run.
                Assert.True(Emulator.WaitFor(() => dataCenter.StammdatenPublisher != publishers[0], TimeSpan.FromSeconds(5)));
                Assert.All(publishers, p => Assert.False(Publishes(p)));
                dataCenter.Reset();
            }
        }
    }
}
