/*
 * Runs the registered data fetchers in sequence on a repeating five-second timer and reports each
 * run's outcome as an update operation on the message bus. While subscribed, it listens to
 * download, import and update operation states to build up an error flag and an update-available
 * flag. Both flags are cleared when an update run announces that it is starting, and read when the
 * run ends or when Refresh returns. Private helpers download the newest queued management data
 * entry, confirm the whole queue, and deserialize the data into the shared stash.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using PerpetualEngine;
using BraroNia.Network;
using ManagementBase.Data;

namespace ManagementBase
{
    public class ManagementDataFetcher
    {
        const string ContentId = "ManagementData";
        /// <summary>
        /// Fetchers run in the order they were added.
        /// </summary>
        List<DataFetcher> fetchers = new List<DataFetcher>();

        #region Properties

        public SimpleTimer Timer = SimpleTimer.Create();
        public DataPersistenceBase DataPersistence { get; set; }
        public interface IAdditionalDownloader { Task DownloadAsync(); }
        /// <summary>
        /// Used by ImportManagementData and must be set before an import runs.
        /// </summary>
        public Func<string, ManagementDataBase> DeserializeStammdaten;
        #region Concurency

        public bool UpdateInProgress => updateInProgress;
        bool updateInProgress;
        /// <summary>
        /// Both flags are set only by UpdateStateChanged and the catch in Update, and they are read
        /// at the end of a run.
        /// </summary>
        bool updateAvailable;
        bool error;

        #endregion

        #endregion

        #region Methods

        public void StartRecurringUpdates(bool immediate = false)
        {
            // Removed first, so starting again without stopping attaches the handler only once.
            MessageBus.OnOperationStateChanged -= UpdateStateChanged;
            MessageBus.OnOperationStateChanged += UpdateStateChanged;
            Timer.Clear();
            // The immediate argument is passed to the timer along with the five-second interval.
            Timer.Repeat(TimeSpan.FromSeconds(5), Update, immediate);
        }
        public void StopRecurringUpdates()
        {
            MessageBus.OnOperationStateChanged -= UpdateStateChanged;
            Timer.Clear();
        }

        public void AddFetcher(DataFetcher fetcher) { fetchers.Add(fetcher); }

        /// <summary>
        /// Uses the first fetcher with a matching content id. An unknown id does nothing. async
        /// void, so callers cannot await the load.
        /// </summary>
        public async void LoadDemoData(string contentId, string json)
        {
            var fetcher = fetchers.Find(f => f.ContentId == contentId);
            if (fetcher != null) { await fetcher.LoadDemoData(json); }
        }

        #region StateHandling

        /// <summary>
        /// Flags are ORed in, so once set they stay set until the next update start. Example: an
        /// import Error followed by an import Finished leaves both error and updateAvailable true.
        /// </summary>
        void UpdateStateChanged(Operation o)
        {
            if (o is DownloadOperation)
            {
                error = error || o.State == OperationState.Error;
            }
            if (o is ImportOperation)
            {
                error = error || o.State == OperationState.Error;
                updateAvailable = updateAvailable || o.State == OperationState.Finished;
            }
            // The GoingToStart message that Update sends clears both flags for the new run,
            // provided this handler is subscribed.
            if (o is UpdateOperation && o.State == OperationState.GoingToStart)
            {
                updateAvailable = false;
                error = false;
            }
        }

        #endregion
        #region Update

        async void Update()
        {
            // A timer tick that arrives while a run is in progress is dropped.
            if (updateInProgress) { return; }
            updateInProgress = true;
            MessageBus.OperationStateChanged(new UpdateOperation(OperationState.GoingToStart, "update", Translate.ManagementDataFetcherUpdate));
            try
            {
                foreach (var fetcher in fetchers)
                {
                    // Fetchers run in sequence; an exception ends this run as an error, so the
                    // next run can start.
                    await fetcher.Update();
                }
            }
            catch (Exception e)
            {
                AppCore.Report.Warning("ManagementDataFetcher.Update", e);
                error = true;
            }
            // The flag is cleared before the final message, which also ends Refresh's polling
            // loop.
            updateInProgress = false;
            // Any error gives Finished_Error with the import-error message. Otherwise the run
            // finishes with a message saying whether new updates were loaded.
            var state = error ? OperationState.Finished_Error : OperationState.Finished;
            var message = error ? Translate.ManagementDataFetcherErrorImport : updateAvailable ? Translate.ManagementDataFetcherNewUpdatesLoaded : Translate.ManagementDataFetcherNoUpdatesAvailable;
            MessageBus.OperationStateChanged(new UpdateOperation(state, "update", message) { UpdateAvailable = updateAvailable });
        }

        /// <summary>
        /// Returns null when the queue is empty. A download failure posts an Error operation and is
        /// rethrown.
        /// </summary>
        async Task<string> DownloadManagementData()
        {
            MessageBus.OperationStateChanged(new DownloadOperation(OperationState.GoingToStart, "MangementData", Translate.ManagementDataFetcherStartDownload));
            var dataQueue = await GetSortedDataQueue();
            if (dataQueue.Count == 0)
            {
                AppCore.Report.NetworkCommunication("ManagementDataFetcher", Translate.ManagementDataFetcherEmptyDownloadQueue);
                MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Finished, "MangementData", Translate.ManagementDataFetcherFinishedDownload) { UpdateAvailable = false });
                return null;
            }
            string data = null;
            try
            {
                // Task.Run with an async lambda unwraps to the downloaded string.
                data = await Task.Run(() => DownloadData(dataQueue));
                // Reports an update only when the downloaded text is non-empty.
                MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Finished, "MangementData", Translate.ManagementDataFetcherFinishedDownload) { UpdateAvailable = !string.IsNullOrEmpty(data) });
            }
            catch (Exception e) { MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Error, "MangementData", Translate.ManagementDataFetcherErrorDownload + e.Message)); throw; }
            return data;
        }

        async Task ImportManagementData(string data)
        {
            // Null data, as returned for an empty queue, skips the import entirely.
            if (data == null) { return; }
            try
            {
                MessageBus.OperationStateChanged(new ImportOperation(OperationState.GoingToStart, "import", Translate.ManagementDataFetcherStartedDownload));
                // Deserializes on a worker thread. The stash and the ImportError flag change only
                // after deserialization succeeds.
                ManagementDataStash.Data = await Task.Run(() => DeserializeStammdaten(data));
                ManagementDataStash.ImportError = false;
                MessageBus.OperationStateChanged(new ImportOperation(OperationState.Finished, "import", Translate.ManagementDataFetcherFinishedImport));
            }
            catch (Exception e)
            {
                ManagementDataStash.ImportError = true;
                MessageBus.OperationStateChanged(new ImportOperation(OperationState.Error, "import", string.Format(Translate.ManagementDataFetcherErrorImport, e.Message)));
                // Rethrown after the Error message, so the caller also sees the failure.
                throw;
            }
        }

        async Task<List<DataQueueElement>> GetSortedDataQueue()
        {
            var fetcher = new ContentFetcher(ContentId);
            var dataQueue = await fetcher.GetDataQueueAsync();
            // evaluate from end
            dataQueue.Reverse();
            // The queue comes oldest first, so after the reversal the newest entry is first, and
            // DownloadFirstAsync picks it.
            return dataQueue;
        }

        async Task<string> DownloadData(List<DataQueueElement> dataQueue)
        {
            var fetcher = new ContentFetcher(ContentId);
            var data = await fetcher.DownloadFirstAsync(dataQueue);
            // Confirms every queued entry, not just the downloaded one, so older entries are never
            // fetched. Example: queue A, B, C by creation time becomes C, B, A; C is downloaded
            // and all three are confirmed.
            await fetcher.ConfirmAsync(dataQueue);
            return data;
        }

        #endregion
        #region Refresh

        /// <summary>
        /// Starts recurring updates with an immediate run only when none is in progress. It then
        /// polls every 200 ms until the in-progress flag clears, and the updates keep running after
        /// it returns.
        /// </summary>
        public async Task<string> Refresh()
        {
            if (!UpdateInProgress) { StartRecurringUpdates(true); }
            do { await Task.Delay(200); } while (UpdateInProgress);
            // Uses the download-error text on error, whereas Update reports the import-error text.
            return await Task.FromResult(error ? Translate.ManagementDataFetcherErrorDownload : updateAvailable ? Translate.ManagementDataFetcherNewUpdatesLoaded : Translate.ManagementDataFetcherNoUpdatesAvailable);
        }

        #endregion

        #endregion
    }
}
