/*
 * Abstract base for data backends. Subclasses supply publishers, connection UI, authorization
 * state and the recurring update loop. The base lazily builds and caches the coupling group.
 * Notification hooks are public delegate fields with no-op defaults, so they can be invoked
 * without null checks.
 */
using AppCore;
using AppCore.InputForm;
using AppCore.IssueReporting;
using ManagementBase.Data;
using PerpetualEngine.Storage;
using System;
using System.Threading.Tasks;

namespace ManagementBase.Backends
{
    public abstract class Backend
    {
        KopplungsGroup kopplungsGroup;

        public abstract string Name { get; }

        public abstract ContentPublisher CreatePublisher ();

		public abstract ContentPublisher CreateStammdatenPublisher ();

		public abstract ContentPublisher CreateArbeitszeitPublisher ();

		public abstract ContentPublisher CreateAuftragsstatusPublisher ();

		public abstract void StartRecurringUpdates ();

        public abstract GroupItem CreateConnectionGroup ();

        public abstract bool IsAuthorized { get; }

        public abstract bool UpdateInProgress { get; }

        protected abstract KopplungsGroup CreateKopplungsGroup (IssueTracking issueTracking);

        public Action Authorized = () => { };

        public Action<Kartei> NewKarteiAvailable = a => { };
        
        /// <summary>
        /// The default handler writes the current time to the "backend" group, which
        /// LastStammdatenUpdate reads back. Assigning a new delegate instead of combining with +=
        /// drops that write.
        /// </summary>
        public Action<ManagementDataBase> NewStammdatenAvailable = a => {
            var storage = PerpetualEngine.Storage.SimpleStorage.EditGroup ("backend");
            storage.Put ("last_stammdaten_update", System.DateTime.Now);
        };

        public virtual void OnActivated ()
        {
        }

        public virtual GroupItem CreateHowtoGroup ()
        {
            return null;
        }

        /// <summary>
        /// Dropping the cached group makes the next KopplungsGroup access build a new one through
        /// CreateKopplungsGroup.
        /// </summary>
        public virtual void Reset ()
        {
            if (kopplungsGroup != null)
                kopplungsGroup.Reset ();
            kopplungsGroup = null;
        }

        public KopplungsGroup KopplungsGroup {
            get {
                if (kopplungsGroup == null)
                {
                    kopplungsGroup = CreateKopplungsGroup (SharedApp.IssueTracking);
                }
                return kopplungsGroup;
            }
        }

        public DateTime LastStammdatenUpdate {
            get {
                var storage = PerpetualEngine.Storage.SimpleStorage.EditGroup ("backend");
                return storage.Get<DateTime> ("last_stammdaten_update");
            }
        }

        public virtual void DataLoaded (Kartei loadedKartei)
        {
        }

        public virtual async Task<string> Refresh ()
        {
            // Default: a completed task with a null result.
            return await Task.FromResult <string> (null);
        }

        public virtual void ToggleTestServers ()
        {
        }
    }
}
