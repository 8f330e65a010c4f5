/*
 * Base class for a fetcher tied to one content id. Update creates a ContentFetcher, downloads the
 * first entry of the reversed data queue, and passes it to the subclass's Deserialize and Import.
 * It then confirms the queue and reports each stage as a MessageBus operation state. The fetcher
 * and queue fields are shared by Download, Confirm and Update during one run. LoadDemoData skips
 * the network and only deserializes and imports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNia.Network;

namespace ManagementBase
{
  public abstract class DataFetcher
  {
    string contentId;
    ContentFetcher fetcher;
    List<DataQueueElement> queue;
    bool disabled;

    public string ContentId { get { return contentId; } }

    protected DataFetcher(string contentId)
    {
      this.contentId = contentId;
    }

    /// <summary>
    /// Returns null after reporting that there is no new data when the queue is empty; download
    /// errors are reported and rethrown to Update.
    /// </summary>
    async Task<string> Download()
    {
      queue = await GetSortedDataQueue();
      if (queue.Count == 0)
      {
        MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Finished, contentId,Translate.StammdatenKeineNeuenDatenVorhanden)
        {
          UpdateAvailable = false
        });

        return null;
      }

      try
      {
        var json = await fetcher.DownloadFirstAsync(queue);

        MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Finished, contentId, Translate.StammdatenWurdenHeruntergeladen)
        {
          UpdateAvailable = true
        });

        return json;
      }
      catch (Exception)
      {
        MessageBus.OperationStateChanged(new DownloadOperation(OperationState.Error, contentId,Translate.StammdatenKonntenNichtHeruntergeladenWerden));
        throw;
      }
    }

    /// <summary>
    /// Planbuchung confirms only the first queue entry; every other content id confirms the whole
    /// queue.
    /// </summary>
    async Task Confirm()
    {
      if (queue == null)
        return;

      if (contentId=="Planbuchung")
      {
        await fetcher.ConfirmFirstAsync(queue);
      }
      else
      {
        await fetcher.ConfirmAsync(queue);
      }
    }

    /// <summary>
    /// A download failure ends the run, but an import failure is only reported and confirmation
    /// still runs.
    /// </summary>
    public async Task Update()
    {
      if (disabled)
        return;

      string data = null;

      try
      {
        MessageBus.OperationStateChanged(new UpdateOperation(OperationState.GoingToStart, contentId, Translate.DataFetcherUpdatesRunning));

        fetcher = new ContentFetcher(contentId);
        data = await Download();
      }
      catch (Exception)
      {
        MessageBus.OperationStateChanged(new UpdateOperation(OperationState.Error, contentId, Translate.StammdatenKonntenNichtHeruntergeladenWerden));
        fetcher = null;
      }

      // An empty queue or a failed download ends here, so Confirm is never reached.
      if (data == null)
        return;

      try
      {
        MessageBus.OperationStateChanged(new ImportOperation(OperationState.GoingToStart, contentId,Translate.StammdatenWerdenImportiert)
        {
          Data = data
        });

        var obj = await Deserialize(data);
        Import(obj);

        MessageBus.OperationStateChanged(new ImportOperation(OperationState.Finished, contentId, Translate.StammdatenWurdenImportiert)
        {
          Data = data
        });
      }
      catch (Exception)
      {
        MessageBus.OperationStateChanged(new ImportOperation(OperationState.Error, contentId,Translate.StammdatenKonntenNichtImportiertWerden)
        {
          Data = data
        });
      }

      try
      {
        await Confirm();

        MessageBus.OperationStateChanged(new UpdateOperation(OperationState.Finished, contentId,Translate.DataFetcherUpdatesRunning));
      }
      catch (Exception)
      {
        MessageBus.OperationStateChanged(new UpdateOperation(OperationState.Error, contentId, ""));
      }
      finally
      {
        // Cleared whatever Confirm does, so the next Update starts with a new fetcher.
        fetcher = null;
      }
    }

    /// <summary>
    /// Reverses the list in place, so DownloadFirstAsync picks the last entry received: [a, b, c]
    /// becomes [c, b, a] and c is downloaded.
    /// </summary>
    async Task<List<DataQueueElement>> GetSortedDataQueue()
    {
      var list = await fetcher.GetDataQueueAsync();
      list.Reverse();
      return list;
    }

    public async Task LoadDemoData(string json)
    {
      var obj = await Deserialize(json);

      // A null from Deserialize skips Import.
      if (obj == null) return;

      Import(obj);
    }

    public abstract Task<object> Deserialize(string data);

    public abstract void Import(object obj);
  }
}
