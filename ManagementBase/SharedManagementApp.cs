using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore;
using AppCore.InputForm;
using AppCore.IssueReporting;
using ManagementBase.Backends;
using ManagementBase.Data;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using System.Threading;

#if __ANDROID__
using ManagementBase.Droid;
#endif

namespace ManagementBase
{
  public abstract class SharedManagementApp : SharedApp
  {
    public static SharedManagementApp Instance;
    protected abstract string KopplungsAnleitung { get; }

    public IBuchungsStore OpenDocumentations;
    public Planbucher Planbucher;
    public abstract Func<string, ManagementDataBase> ManagementDataDeserializer { get; }
    public DataCenter DataCenter;
    Form initializationForm;
    public DataPersistenceBase DataPersistence;
    public static QueuedArbeitstag ArbeitstagQueue;

    /// <summary>
    /// Specifies whether the app should try to get its location
    /// </summary>
    /// <value><c>true</c> if use location manager; otherwise, <c>false</c>.</value>
    public bool UseLocationManager { get; set; }

    protected SharedManagementApp(IssueTracking issueTracking) : base(issueTracking)
    {
      AppVariant.Current = AppVariant.Variant.ZALDETOR;

      Instance = this;
      MessageBus.OnResetKopplung += ResetDispatcherURL;
      Report.BusinessLogic(this, "Creating " + GetType().Name);
    }

    protected static IssueTracking CreateIssueTracking(string appStoreKey, string inHouseKey = null, string debugKey = null, bool issueTrackingDefaultValue = true)
    {
      var issueTracking = new IssueTracking(new AppCenterTracker(), new IssueTrackingPersistence(issueTrackingDefaultValue));

      if (We.Are.AppStore)
      {
        issueTracking.Init(appStoreKey);
      }
      else if (We.Are.Debug)
      {
        if (!string.IsNullOrEmpty(debugKey))
        {
          issueTracking.Init(debugKey);
        }
      }
      else
      {
        issueTracking.Init(inHouseKey ?? appStoreKey);
      }

      return issueTracking;
    }

    void ResetDispatcherURL()
    {
      if (AppVariant.ZALDETOR)
      {
        DispatcherURL.Reset();
      }
      MessageBus.OnResetKopplung -= ResetDispatcherURL;
    }

    public void CreateDataCenter(DataPersistenceBase managementDataPersistence)
    {
      DataPersistence = managementDataPersistence;
      managementDataPersistence.DeserializeStammdaten = ManagementDataDeserializer;
      managementDataPersistence.DeserializeKartei = KarteiDeserializer;

      DataCenter = new DataCenter(CreateProductionBackends(), managementDataPersistence);
      DataCenter.InitializationComplete += SetupForEntering;
      DataCenter.ResetComplete += OnResetComplete;

      SetupOpenDocumentations(out OpenDocumentations);
      SetupAfterDataCenter();
    }

    protected virtual FinishedDocumentationCleaner CreateFinishedDocumentationCleaner()
    {
      return new FinishedDocumentationCleaner();
    }

    void SetupForEntering()
    {
      initializationForm = null;
      ManagementDataStash.Apply();

      var finishedDocumentationCleaner = CreateFinishedDocumentationCleaner();
      finishedDocumentationCleaner.Clean();

      FinishedDocumentations.Instance = new FinishedDocumentations(DataCenter.ContentPublisher);
      Instance.Enter();
    }

    protected virtual void OnResetComplete()
    {
      if (FinishedDocumentations.Instance != null)
      {
        FinishedDocumentations.Instance.Clear();
        SimpleStorage.EditGroup("Zeiterfassung").Put("currentArbeitstag", "");
        ArbeitstagQueue?.Clear();
      }

      Instance.Exit();

      if (OpenDocumentations == null)
        return;

      OpenDocumentations.Clear();
      OpenDocumentations.ClearEventDelegates();
    }

    public async void InitializeDataCenterAsync()
    {
      initializationForm = await DataCenter.InitializeWithForm();
    }

    public virtual async Task ResetKopplung()
    {
      Screen.Clear();

      DataCenter.Reset();

      InitializeDataCenterAsync();
      await Task.Delay(0);
    }

    public async Task<Form> GetInitializationFormAsync()
    {
      await Task.Run(() =>
      {
        while (!(initializationForm != null || DataCenter.IsInitCompleted))
        {
          Thread.Sleep(100);
        }
      });

      return initializationForm;
    }

    protected virtual List<Backend> CreateProductionBackends()
    {
      var productionBackends = new List<Backend>();

      if (!string.IsNullOrEmpty(Channel))
      {
        productionBackends.Add(new DesktopBackend(Channel,
                                                  new ManagementDataFetcher
                                                  {
                                                    DataPersistence = DataPersistence,
                                                    DeserializeStammdaten = ManagementDataDeserializer
                                                  },
                                                  KarteiExtractor,
                                                  KopplungsAnleitung));
      }

      productionBackends.Add(
        new DemoBackend(
          ManagementDataDeserializer,
          KarteiExtractor
        )
      );

      return productionBackends;
    }

    protected virtual TestBackend CreateTestBackend()
    {
      return new TestBackend(new TestBackendSettings());
    }

    protected virtual Func<string, Kartei> KarteiDeserializer
    {
      get
      {
        return (json) => JsonConvert.DeserializeObject<PlatzhalterKartei>(json);
      }
    }

    protected virtual Func<ManagementDataBase, Task<Kartei>> KarteiExtractor
    {
      get
      {
        return async (data) => new PlatzhalterKartei();
      }
    }

    protected virtual string Channel
    {
      get
      {
        return null;
      }
    }

    protected virtual void SetupAfterDataCenter()
    {
      var desktopBackend = DataCenter.Backends.FirstOrDefault(b => b is DesktopBackend) as DesktopBackend;
      desktopBackend?.Fetcher.AddFetcher(new DataFetcherManagementData());
    }

    protected virtual void SetupOpenDocumentations(out IBuchungsStore openDocumentations)
    {
      openDocumentations = null;
    }

    public override void Enter()
    {
      base.Enter();
      LogUserInfos();

      ArbeitstagQueue = new QueuedArbeitstag(DataCenter.ArbeitszeitPublisher);
    }

    public override void Exit()
    {
      SimpleStorage.EditGroup("ManagementApp").Delete("session-id");
      base.Exit();
    }

    protected virtual Dictionary<string, string> GetUserInfos()
    {
      var backend = Instance.DataCenter.ActiveBackend;

      var details = new Dictionary<string, string>
      {
        { "name", AppName },
        { "is-tablet", IsTablet.ToString() },
        { "app-variant", AppVariant.Current.ToString() },
        { "backend", backend.GetType().Name },
      };

      return details;
    }

    void LogUserInfos()
    {
      Report.BusinessLogic(this,
                           "Opening '" + AppName + "' App on " + Platform
                           + (IsTablet ? " (Tablet)" : " (Phone)"));
    }

    public bool HasRunningTasks()
    {
      return this.RunningTasks().Any();
    }

    public List<BuchungsState> RunningTasks()
    {
      return OpenDocumentations.Where(buchung => buchung.IsRunning).ToList();
    }

    public async void StartLocationServiceAsync()
    {
      try
      {
        while (!(CurrentActivity is MainActivity))
        {
          await Task.Delay(TimeSpan.FromMilliseconds(500));
        }
        AppCore.LocationManager.UseLocationManager(CurrentActivity);
        AppCore.LocationManager.Start();
      }
      catch (Exception e)
      {
        e.Data["Details"] = "SharedManagementApp.StartLocationServiceAsync failed.";
        throw;
      }
    }

    public bool IsTestUser()
    {
      return !(We.Are.AppStore) || DispatcherURL.DispatcherType == DispatcherURL.Option.staging;

    }
  }
}
