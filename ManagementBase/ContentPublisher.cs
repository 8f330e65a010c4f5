/*
 * Publishes items from a source one per run through the abstract Publish(item) and schedules the
 * next run on a timer. The next run comes one second after a success, or after a retry interval
 * when a send fails or publishing should not be tried. A flag drops overlapping runs, and disposal
 * stops any further scheduling. Each outcome is written onto the item, and only successes raise
 * ItemPublished.
 */
using System;
using System.Threading.Tasks;
using ManagementBase.Backends;
using PerpetualEngine;

namespace ManagementBase
{
    public abstract class ContentPublisher : IDisposable
    {
        #region Private partes

        /// <summary>
        /// A single timer holds the next scheduled run. Clearing it cancels that run.
        /// </summary>
        readonly SimpleTimer timer = SimpleTimer.Create();

        #endregion
        #region Access

        public event Action<IPublishableItem> ItemPublished = (a => { });

        /// <summary>
        /// Must be set before Publish runs. NextItemToSend is read again on every run.
        /// </summary>
        public IPublishingSource Source;

        #endregion
        #region Concurency

        public bool InProgress => inProgress;
        bool inProgress;

        #endregion
        #region Constructor

        bool isDisposed;

        /// <summary>
        /// Cancels the pending run. The flag makes Publish return at once and stops Reschedule from
        /// arming the timer again.
        /// </summary>
        public void Dispose()
        {
            timer.Clear();
            isDisposed = true;
        }

        ConnectionInformation connectionInformation;
        public ContentPublisher(ConnectionInformation connectionInformation)
        {
            this.connectionInformation = connectionInformation;
        }

        #endregion
        #region Environment

        protected abstract Task<bool> Publish(IPublishableItem item);

        #endregion
        #region Implementation

        /// <summary>
        /// async void, so callers cannot await it, and an exception rethrown here reaches no
        /// caller. A call made while a run is in progress is dropped.
        /// </summary>
        public async void Publish()
        {
            if (inProgress || isDisposed) { return; }
            inProgress = true;
            try
            {
                // Clears any pending run so that a manual call does not leave a second run
                // scheduled.
                timer.Clear();
                await PublishNextItem();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Resets the flag even when publishing throws, so later calls are not blocked.
                inProgress = false;
            }
        }

        async Task PublishNextItem()
        {
            #region Pick item

            var item = Source.NextItemToSend;
            // With no item left, nothing is rescheduled, and publishing stays idle until Publish
            // is called again.
            if (item == null) { return; }

            #endregion
            #region No credentials

            // When the connection information says not to try, the item is left as it is and
            // checked again after the retry interval.
            if (!connectionInformation.ShouldTryToPublish())
            {
                Reschedule(FailureRetryDuration);
                return;
            }

            #endregion
            #region Credentials

            if (await Publish(item))
            {
                // DateTime.MinValue marks the item as having no failed attempt.
                item.LastFaildPublishing = DateTime.MinValue;
                item.ProblemsDuringPublishing = false;
                // A short delay lets the remaining items go out quickly, one per second, until the
                // source returns null.
                Reschedule(TimeSpan.FromSeconds(1));
                ItemPublished(item);
                AppCore.Report.NetworkCommunication(this, $"item '{item.GetType().Name}' published");
            }
            else
            {
                item.LastFaildPublishing = DateTime.Now;
                item.ProblemsDuringPublishing = true;
                Reschedule(FailureRetryDuration);
                AppCore.Report.NetworkCommunication(this, $"failed to publish item '{item.GetType().Name}'; rescheduled");
            }

            #endregion

        }
        void Reschedule(TimeSpan timeSpan)
        {
            // Publish clears the timer at the start of each run, so each Reschedule leads to one
            // run, which then schedules the next.
            if (!isDisposed) { timer.Repeat(timeSpan, Publish, false); }
        }
        /// <summary>
        /// 5 seconds in debug builds and 60 seconds otherwise.
        /// </summary>
        TimeSpan FailureRetryDuration => TimeSpan.FromSeconds(AppCore.We.Are.Debug ? 5 : 60);

        #endregion
    }
}
