/*
 * Checks the order in which stored documentations are sent, and the limit on how many are kept.
 * Documentations are first stored against a disposed, offline publisher so that nothing is sent. A
 * new store with a scripted publisher then sends them and records each attempt and whether it
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using App.Tests.Jobs;
using AppCore;
using AppCore.InputForm;
using ManagementBase;
using ManagementBase.Backends;
using ManagementBase.Data;
using Newtonsoft.Json;
using Xunit;

namespace App.Tests.Management
{
    /// <summary>Fails the first attempts it is told to, then marks items published; records what it was given.</summary>
    sealed class ScriptedPublisher : ContentPublisher
    {
        /// <summary>
        /// Attempts are recorded in call order, together with whether that attempt counted as sent.
        /// </summary>
        public readonly List<(IPublishableItem Item, bool Sent)> Attempts = new List<(IPublishableItem, bool)>();
        /// <summary>
        /// The number of calls still to fail. It keeps falling below zero after that, and every
        /// later call succeeds.
        /// </summary>
        int failures;

        public ScriptedPublisher(int failures = 0) : base(new ConnectionInformation()) { this.failures = failures; }

        protected override Task<bool> Publish(IPublishableItem item)
        {
            // Post-decrement: with failures = 1, the first call compares 1 and fails, and every
            // later call succeeds.
            var sent = failures-- <= 0;
            lock (Attempts) Attempts.Add((item, sent));
            if (sent) item.IsPublished = true;
            return Task.FromResult(sent);
        }

        /// <summary>
        /// Count takes the same lock as Publish, so polling from the test reads a consistent count.
        /// </summary>
        public int Count { get { lock (Attempts) return Attempts.Count; } }
    }

    [Collection("SharedApp")]
    public class PublishingTests
    {
        static ContentPublisher Offline()
        {
            // Disposing before use leaves a publisher that sends nothing, so documentations added
            // with it stay unpublished.
            var publisher = new FailingContentPublisher();
            publisher.Dispose();
            return publisher;
        }

        static PublishableForm Doc(string name) => new PublishableForm(name, new DokumentationBase(), "");

        [Fact]
        public void StoredDocumentationsAreSentOneByOneFailedOnesFirstOldestFailureFirstAndAFailureIsRetried()
        {
            using (new AppSession(demo: false))
            {
                var debug = We.Are.Debug;
                We.Are.Debug = true; // the retry comes after 5 s instead of 60 s
                try
                {
                    // Stored against the offline publisher, all four stay unsent until a new store
                    // takes them over.
                    var stored = new FinishedDocumentations(Offline());
                    var docs = new[] { "A", "B", "C", "D" }.Select(Doc).ToArray();
                    foreach (var doc in docs)
                        stored.Add(doc);
                    docs[1].ProblemsDuringPublishing = docs[2].ProblemsDuringPublishing = true;
                    docs[1].LastFaildPublishing = DateTime.Now.AddHours(-1);
                    docs[2].LastFaildPublishing = DateTime.Now.AddHours(-2);
                    docs[3].IsPublished = true;

                    var publisher = new ScriptedPublisher(failures: 1);
                    // A new store over the same stored documentations starts sending them through
                    // the scripted publisher.
                    Emulator.Run(() => new FinishedDocumentations(publisher));
                    Assert.True(Emulator.WaitFor(() => publisher.Count == 4, TimeSpan.FromSeconds(15)));
                    // C failed two hours ago, before B, so it goes first and fails. B follows, C
                    // is retried after the delay, and then A is sent. D, already published, is
                    // skipped.
                    Assert.Equal(new[] { "C failed", "B", "C", "A" },
                        publisher.Attempts.Select(a => ((Form)a.Item).Name + (a.Sent ? "" : " failed")));
                    // A successful send also clears the problem flag.
                    Assert.All(docs.Take(3), d => Assert.True(d.IsPublished && !d.ProblemsDuringPublishing));
                }
                finally
                {
                    We.Are.Debug = debug;
                }
            }
        }

        [Fact]
        public void TheLimitRemovesOnlyPublishedDocumentationsOlderThanTheNewestThirty()
        {
            using (new AppSession(demo: false))
            {
                var stored = new FinishedDocumentations(Offline());
                // There are 35 documentations, so the newest 30 are D5 to D34.
                var docs = Enumerable.Range(0, 35).Select(i => Doc("D" + i)).ToList();
                docs.ForEach(stored.Add);
                docs[0].IsPublished = docs[3].IsPublished = docs[10].IsPublished = true;
                // Only D0 and D3 are both published and older than the newest 30, so 35 − 2 leaves
                // 33. D10 is published but among the newest 30 and stays. D1 is unpublished and
                // stays.
                stored.ApplyLimit();
                Assert.Equal(33, stored.Count);
                Assert.False(stored.Contains(docs[0].Id));
                Assert.False(stored.Contains(docs[3].Id));
                Assert.True(stored.Contains(docs[1].Id));
                Assert.True(stored.Contains(docs[10].Id));
            }
        }
    }
}
