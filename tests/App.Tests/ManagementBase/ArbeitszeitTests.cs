/*
 * Checks how the work-time view model derives state, gross time and net time from a stored work
 * day, and how ending the day closes a running break. Each case writes a day to storage and builds
 * a new model that reads it. Publishing goes to an offline queue, so queued items stay countable.
 */
using System;
using System.Linq;
using Android.StandIn;
using App.Tests.Jobs;
using ManagementBase;
using ManagementBase.Backends;
using ManagementBase.Data;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using Xunit;
using State = ManagementBase.ArbeitszeitViewModel.State;

namespace App.Tests.Management
{
    [Collection("SharedApp")]
    public class ArbeitszeitTests
    {
        static QueuedArbeitstag OfflineQueue()
        {
            // The publisher is disposed before use, so the queue can hold items but does not send
            // them.
            var publisher = new FailingContentPublisher();
            publisher.Dispose();
            // The queue is also stored as the app's shared work-day queue, which is where the
            // model's changes are queued.
            return SharedManagementApp.ArbeitstagQueue = new QueuedArbeitstag(publisher);
        }

        static Zeitstempel At(DateTime time) => new Zeitstempel { Zeitpunkt = time };

        static ArbeitszeitViewModel Restore(Arbeitstag day)
        {
            // The model reads the stored current day when constructed, so this write has to come
            // before the constructor.
            SimpleStorage.EditGroup("Zeiterfassung").Put("currentArbeitstag", JsonConvert.SerializeObject(day));
            return new ArbeitszeitViewModel();
        }

        [Fact]
        public void GrossRunsFromStartToEndNetSubtractsTheBreaksAndEndingTheDayClosesARunningBreak()
        {
            using (new AppSession(demo: false))
            {
                var queue = OfflineQueue();
                var day = new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc);
                // Worked example: 8:00 to 16:00 gives 8 hours gross. The breaks of 30 and 45
                // minutes sum to 75, so net is 6 hours 45.
                var model = Restore(new Arbeitstag
                {
                    Start = At(day.AddHours(8)),
                    Ende = At(day.AddHours(16)),
                    Pausen = {
                        new Arbeitstag.Zeitspanne { Start = At(day.AddHours(9)), Ende = At(day.AddHours(9.5)) },
                        new Arbeitstag.Zeitspanne { Start = At(day.AddHours(12)), Ende = At(day.AddHours(12.75)) },
                    },
                });
                Assert.Equal(State.Finished, model.CurrentState);
                Assert.Equal(string.Format(Translate.ZeitStundenMinuten, 8, 0), model.BruttoWorkTimeStdMin);
                Assert.Equal(string.Format(Translate.ZeitStundenMinuten, 6, 45), model.NettoWorkTimeStdMin);

                var now = DateTime.UtcNow;
                // The day started 3 hours ago and its break has been running for 1 hour, so the
                // model is paused with about 120 minutes net.
                model = Restore(new Arbeitstag
                {
                    Start = At(now.AddHours(-3)),
                    Pausen = { new Arbeitstag.Zeitspanne { Start = At(now.AddHours(-1)) } },
                });
                Assert.Equal(State.Paused, model.CurrentState);
                Assert.InRange(model.Nettoarbeitszeit.TotalMinutes, 119.9, 121);
                // In the paused state the token ends the day. The running break gets its end, so
                // net time stays near 120 minutes.
                model.AddArbeitszeitToken();
                Assert.Equal(State.Finished, model.CurrentState);
                Assert.NotNull(model.Arbeitstag.Pausen.Single().Ende);
                Assert.InRange(model.Nettoarbeitszeit.TotalMinutes, 119.9, 121);
                // Ending from a pause queues two items here.
                Assert.Equal(2, queue.Count);

                // A break of an hour and a quarter shows as 75 minutes.
                Restore(new Arbeitstag
                {
                    Start = At(now.AddHours(-3)),
                    Pausen = { new Arbeitstag.Zeitspanne { Start = At(now.AddMinutes(-100)), Ende = At(now.AddMinutes(-25)) } },
                });
                // The break runs from 100 to 25 minutes ago, which the summary shows as 1 break of
                // 75 minutes.
                Assert.Contains(string.Format(Translate.PausenSummary, 1, 75), string.Concat(new ZeiterfassungsForm().OfType<global::AppCore.InputForm.LabelItem>().Select(l => l.Summary)));
            }
        }
    }
}
