/*
 * Abstract owner of the planned-bookings store. Setup creates the store, clears it and its event
 * delegates when the DataCenter reports a completed reset, and registers a demo importer with the
 * DemoBackend. The importer feeds each DemoPlanbuchungen string to the subclass's AddPlanbuchung.
 * HandleDifferentPersistenceVersions migrates stored entries, using a version number kept in the
 * "persistenceVersion" group.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore.InputForm;
using AppCore.Picker;
using PerpetualEngine.Storage;
using AppCore;
using ManagementBase.Backends;
using ManagementBase;

namespace ManagementBase
{
	public abstract class Planbucher
	{
		public IBuchungsStore PlannedDocumentations;

		protected abstract void AddPlanbuchung (string json);
		protected abstract IBuchungsStore CreatePlannedDocumentations ();

		public virtual void Setup ()
		{
			PlannedDocumentations = CreatePlannedDocumentations ();
			// After a completed reset, the store is emptied and its event delegates are dropped.
			SharedManagementApp.Instance.DataCenter.ResetComplete += ResetPlannedDocumentations;
			(SharedManagementApp.Instance.DataCenter.Backends.FirstOrDefault (b => b is DemoBackend) as DemoBackend).AdditionalDataImporters.Add (AddDemoPlanbuchungen);
		}

		void ResetPlannedDocumentations ()
		{
			PlannedDocumentations.Clear ();
			PlannedDocumentations.ClearEventDelegates ();
		}

		void AddDemoPlanbuchungen ()
		{
			foreach (string demoPlanbuchung in DemoPlanbuchungen) {
				AddPlanbuchung (demoPlanbuchung);
			}
		}

		protected void HandleDifferentPersistenceVersions<T> (BuchungsStore<T> store) where T : BuchungsState
		{
			SimpleStorage versions = SimpleStorage.EditGroup ("persistenceVersion");
			// When no version has been stored yet, version 1 is assumed.
			int databaseVersion = versions.Get<int> ("plannedDocumentation", 1);
			// Below version 2, entries of type T move from the store named Translate.NeueAufträge
			// into the given store. Entries of other types are not copied, and the old store is
			// cleared.
			if (databaseVersion < 2) {
				var tempList = new List<T> ();
				BuchungsStore<T> oldStore = new BuchungsStore<T> (Translate.NeueAufträge);
				foreach (BuchungsState buchung in oldStore) {
					if (buchung is T) {
						tempList.Add (buchung as T);
					}
				}
				oldStore.Clear ();
				foreach (T buchung in tempList) {
					store.Put (buchung);
				}
			}
			// A version-1 database runs both steps, in this order.
			if (databaseVersion < 3) {
				HandleVersionLower3 (store);
			}
			// Version 3 is written unconditionally, so each migration step runs only once.
			versions.Put ("plannedDocumentation", 3);
		}

		/// <summary>
		/// Empty by default; subclasses add their own version-3 migration.
		/// </summary>
		public virtual void HandleVersionLower3 <T> (BuchungsStore<T> store) where T : BuchungsState
		{

		}

		protected virtual string[] DemoPlanbuchungen { get { return new string[] {  }; } }

	}
}
