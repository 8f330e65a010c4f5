/*
 * Coordinates a list of backends and the data they deliver. When a backend raises Authorized it is
 * activated: the other backends are reset, the three publishers are replaced, stored stammdaten
 * and the Kartei are loaded from persistence, and recurring updates start. The constructor wires
 * each backend's NewKarteiAvailable and NewStammdatenAvailable events once, so that the data is
 * stored as JSON and then published. Initialization counts as complete when
 * ManagementDataStash.Data holds data, either right after activation or at a later stammdaten
 * event in the same session. Reset undoes the activation, clears persistence and raises
 * ResetComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore;
using AppCore.InputForm;
using ManagementBase.Backends;
using ManagementBase.Data;
using Newtonsoft.Json;

namespace ManagementBase
{
  public class DataCenter
  {
    /// <summary>
    /// Starts with an empty delegate, so invoking it never meets a null.
    /// </summary>
    private Action initializationComplete = () => { };

    /// <summary>
    /// A subscriber added after initialization has completed is invoked right away, so late
    /// subscribers still run once.
    /// </summary>
    public event Action InitializationComplete
    {
      add
      {
        initializationComplete += value;
        if (IsInitCompleted) value();
      }
      remove
      {
        initializationComplete -= value;
      }
    }

    public event Action ResetComplete = () => { };

    public bool IsInitCompleted
    {
      get
      {
        return initComplete;
      }
      private set
      {
        Report.BusinessLogic(this, "isInitCompleted?", value);
        initComplete = value;
        // Only setting true invokes subscribers, and setting true again invokes them again;
        // resetting to false is silent.
        if (initComplete) initializationComplete();
      }
    }

    public Backend ActiveBackend { get; private set; }

    Kartei kartei;
    public Kartei Kartei
    {
      get { return kartei; }
      set
      {
        kartei = value;
        // Only a non-null Kartei is announced, so Reset's null assignment clears it without a
        // message.
        if (value != null) MessageBus.NewKartei(kartei);
      }
    }

    public ContentPublisher ContentPublisher, StammdatenPublisher, ArbeitszeitPublisher;
    bool initComplete;

    public readonly List<Backend> Backends;

    DataPersistenceBase DataPersistence;

    /// <summary>
    /// Activate gives each activation a new id and Reset sets it to Guid.Empty, so stammdaten
    /// handlers left from earlier activations see a mismatch and do nothing.
    /// </summary>
    Guid currentInitializationSession;
    bool isManualRefreshRunning;
    /// <summary>
    /// Static, so it is shared by every DataCenter instance; NotifyAboutNewData and Reset read and
    /// write it.
    /// </summary>
    static bool initialStammdatenLoaded;

    public DataCenter(List<Backend> productionBackends, DataPersistenceBase dataPersistence)
    {
      DataPersistence = dataPersistence;

      Backends = new List<Backend>();
      Backends.AddRange(productionBackends);

      foreach (var backend in Backends)
      {
        // The handler is an async lambda on an Action event, so errors are caught here; a failed
        // activation resets the coupling and alerts the user.
        backend.Authorized += async () =>
        {
          try
          {
            await Activate(backend);
          }
          catch (Exception e)
          {
            Report.Warning("DataCenter.Authorized", e);
            MessageBus.ResetKopplung();
            SharedApp.Screen.ShowAlertMessage(Translate.FehlerBeimLogin, Translate.DerImportNeuHeruntergeladenerStammdatenIstFehlgeschlagen);
          }
        };

        // Subscribed before the Kartei assignment below. Because this handler returns at its first
        // await, the assignment usually runs while storing is still in progress.
        backend.NewKarteiAvailable += async kartei => {
          try {
            // Storing runs on a background task; awaiting it brings its errors to this catch.
            await Task.Run(() => {
              DataPersistence.StoreKartei(JsonConvert.SerializeObject(kartei));
            });
          }
          catch (Exception e) {
            Report.Warning("DataCenter.NewKarteiAvailable", e);
          }
        };

        backend.NewKarteiAvailable += kartei => this.Kartei = kartei;

        backend.NewStammdatenAvailable += async stammdaten => {
          try
          {
            string json;

            // Serializes while holding the stammdaten object's lock, which excludes any other code
            // that locks the same instance.
            json = await Task.Run(() =>
            {
              lock (stammdaten)
              {
                return JsonConvert.SerializeObject(stammdaten);
              }
            });

            await Task.Run(() =>
            {
              DataPersistence.StoreStammdaten(json);
            });

            // Published only after serializing and storing succeed; if either throws, the previous
            // ManagementData stays.
            DataRetriever.ManagementData = stammdaten;
          }
          catch (Exception e)
          {
            Report.Warning("DataCenter.NewStammdatenAvailable", e);
          }
        };

        // Data from the demo backend triggers no user notification.
        if(backend is DemoBackend == false)
        {
          backend.NewStammdatenAvailable += (obj) => NotifyAboutNewData(Translate.NeueStammdatenGeladen);
        }
      }
    }

    /// <summary>
    /// Callers catch its exceptions. If persistence loading throws, ActiveBackend keeps its earlier
    /// value, but the publishers have already been replaced.
    /// </summary>
    async Task Activate(Backend backend)
    {
      currentInitializationSession = Guid.NewGuid();

      Report.BusinessLogic(this, "activating ", backend.GetType().Name + " in session " + currentInitializationSession.ToString());

      // Only one backend stays live: every other backend is reset before this one takes over.
      foreach (var b in Backends)
      {
        if (b != backend)
          b.Reset();
      }

      // Publishers of an earlier activation stop before new ones take their place.
      ContentPublisher?.Dispose();
      StammdatenPublisher?.Dispose();
      ArbeitszeitPublisher?.Dispose();
      ContentPublisher = backend.CreatePublisher();
      StammdatenPublisher = backend.CreateStammdatenPublisher();
      ArbeitszeitPublisher = backend.CreateArbeitszeitPublisher();

      // Must run before the AllDataAvailable check below, since that check reads the stash this
      // call fills.
      await DataPersistence.LoadStammdatenToStash();
      Report.BusinessLogic(this, "persistence ", DataPersistence.GetType().Name);

      Kartei = await DataPersistence.LoadKartei();
      Report.BusinessLogic(this, "kartei ", Kartei?.GetType().Name);

      ActiveBackend = backend;

      backend.OnActivated();

      Report.BusinessLogic(this, "OnActivated" + backend.GetType().Name);

      // Receives the Kartei loaded from persistence, which may be null when none was stored.
      backend.DataLoaded(Kartei);

      Report.BusinessLogic(this, "DataLoaded" + backend.GetType().Name);

      backend.StartRecurringUpdates();

      Report.BusinessLogic(this, "StartRecurringUpdates" + backend.GetType().Name);

      // Stammdaten already in the stash complete initialization at once; otherwise completion
      // waits for the backend's next stammdaten.
      if (AllDataAvailable)
      {
        Report.BusinessLogic(this, "AllDataAvailable");
        IsInitCompleted = true;
      }
      else
      {
        // A local copy of the session, captured by the handler and compared with the field when
        // the event fires.
        var session = currentInitializationSession;

        Report.BusinessLogic(this, "waiting for backend data in session " + session.ToString());

        // Each activation adds a handler that is never removed; the session comparison keeps stale
        // ones inert.
        backend.NewStammdatenAvailable += (data) =>
        {
          Report.BusinessLogic(this, "new stammdaten available for session " + session.ToString());

          if (!IsInitCompleted && currentInitializationSession == session)
          {
            CheckInitializationComplete(data);
          }
        };
      }
    }

    /// <summary>
    /// Returns null when initialization completed and a KopplungsForm otherwise, also after a
    /// failed activation has been reported and reset.
    /// </summary>
    public async Task<Form> InitializeWithForm()
    {
      try
      {
        var backend = Backends.FirstOrDefault(b => b.IsAuthorized);
        if (backend != null)
          await Activate(backend);
      }
      catch (Exception e)
      {
        ReportActivationProblem(e);
      }

      if (IsInitCompleted)
        return null;

      return new KopplungsForm(this);
    }

    /// <summary>
    /// The counts are taken before Reset, because Reset raises ResetComplete, whose subscribers may
    /// clear these collections.
    /// </summary>
    private void ReportActivationProblem(Exception e)
    {
      var openDocumentationsCount = SharedManagementApp.Instance.OpenDocumentations?.Count();
      var finishedDocumentations = FinishedDocumentations.Instance;
      if (finishedDocumentations == null)
      {
        // Without an instance, a disposed FailingContentPublisher backs a throwaway
        // FinishedDocumentations that is used only for counting.
        var failingPublisher = new FailingContentPublisher();
        failingPublisher.Dispose();
        finishedDocumentations = new FinishedDocumentations(failingPublisher);
      }
      var finishedDocumentationsCount = finishedDocumentations.Count(
                                         b => b.IsPublished == false);


      Reset();

      var text = $"\nopenDocumentationsCount == '{openDocumentationsCount}' \nfinishedDocumentationsCount == '{finishedDocumentationsCount}'";

      // With the demo backend authorized, the counts are replaced by a note that no Buchungen were
      // lost.
      if (Backends.FirstOrDefault(b => b.IsAuthorized) is DemoBackend)
      {
        text = "\nNo Buchungen lost (User selected Backend was DemoBackend)";
      }

      Report.Warning("could not activate backend; Resetting is neccessary " + text, e);
    }

    public void Reset()
    {
      // Makes every pending session-bound stammdaten handler ignore later events.
      currentInitializationSession = Guid.Empty;

      if (ActiveBackend != null)
        ActiveBackend.Reset();
      ActiveBackend = null;

      DataRetriever.ManagementData = null;
      ManagementDataStash.Reset();
      Kartei = null;

      DataPersistence.Clear();

      if (ContentPublisher != null)
      {
        ContentPublisher.Dispose();
        ContentPublisher = null;
      }
      StammdatenPublisher?.Dispose();
      StammdatenPublisher = null;
      ArbeitszeitPublisher?.Dispose();
      ArbeitszeitPublisher = null;

      IsInitCompleted = false;
      // Makes the next stammdaten notification count as the initial one again.
      initialStammdatenLoaded = false;

      ResetComplete();
    }

    /// <summary>
    /// Completion depends on the stash, not on the event payload.
    /// </summary>
    void CheckInitializationComplete(ManagementDataBase data)
    {
      if (!AllDataAvailable)
        return;

      Report.BusinessLogic(this, "init complete");
      IsInitCompleted = true;
    }

    bool AllDataAvailable
    {
      get
      {
        return !(ManagementDataStash.Data == null);
      }
    }

    /// <summary>
    /// Example: after startup or Reset, the first call only sets initialStammdatenLoaded and the
    /// second schedules a notification; during a manual refresh, calls are ignored.
    /// </summary>
    public void NotifyAboutNewData(string msg)
    {
      if (isManualRefreshRunning)
        return;

      if (initialStammdatenLoaded)
        Notification.Schedule(msg);
      else
        initialStammdatenLoaded = true;
    }

    public async Task<string> ManuellRefresh()
    {
      // Suppresses notifications during a user-triggered refresh; the flag is cleared also when
      // Refresh throws.
      isManualRefreshRunning = true;
      try
      {
        var toastMessage = await ActiveBackend.Refresh();
        return toastMessage;
      }
      finally
      {
        isManualRefreshRunning = false;
      }
    }
  }
}
