/*
 * Persists two JSON documents, management master data and a journal index, and leaves the file
 * storage primitives to subclasses. Reads and writes of each file go through that file's own lock.
 * Loading runs on a worker thread and deserializes through delegates the host assigns: master data
 * goes into the static stash, while the index is returned to the caller. The first time the index
 * is loaded under the older persistence version, null list members found by reflection are
 * replaced with empty lists and the repaired index is written back.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using ManagementBase.Data;

namespace ManagementBase
{
    public abstract class DataPersistenceBase
    {
        #region Fields

        public const string StammdatenFilename = "ManagementData.json";
        public const string KarteiFilename = "JournalIndex.json";

        /// <summary>
        /// Each file has its own lock, so master data and index accesses don't block each other.
        /// </summary>
        readonly object stammdatenLock = new object();
        readonly object karteiLock = new object();

        #endregion


        #region Properties - Virtual

        public abstract void Store(string filename, string data);
        public abstract bool HasStoredFile(string filename);
        public abstract string Load(string filename);

        protected abstract void Delete(string filename);

        #endregion

        #region Methods

        public void StoreStammdaten(string data)
        {
            lock (stammdatenLock)
            {
                Store(StammdatenFilename, data);
            }
        }

        /// <summary>
        /// Each delete is tried on its own and its errors are swallowed, so a failure on the first
        /// file does not stop the second.
        /// </summary>
        public void Clear()
        {
            try { Delete(StammdatenFilename); }
            catch (Exception) { }
            try { Delete(KarteiFilename); }
            catch (Exception) { }
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Must be assigned before LoadStammdatenToStash runs. A null delegate throws inside
        /// LoadStammdaten and is reported there as a warning.
        /// </summary>
        public Func<string, ManagementDataBase> DeserializeStammdaten { get; set; }
        public Func<string, Kartei> DeserializeKartei { get; set; }

        public async Task LoadStammdatenToStash()
        {
            // Without a stored file the stash is left untouched.
            if (!HasStoredFile(StammdatenFilename)) { return; }
            await Task.Run(LoadStammdaten);
        }

        void LoadStammdaten()
        {
            try
            {
                string json;
                // The lock covers only the file read, and deserialization runs after it is
                // released.
                lock (stammdatenLock)
                {
                    json = Load(StammdatenFilename);
                }
                // The stash is replaced only when deserialization succeeds. On any exception it
                // keeps its previous data.
                ManagementDataStash.Data = DeserializeStammdaten(json);
            }
            catch (Exception e)
            {
                AppCore.Report.Warning("can't load stammdata to stash", e);
            }
        }

        /// <summary>
        /// Returns null when no deserializer is set, no file is stored, or loading fails.
        /// </summary>
        public async Task<Kartei> LoadKartei()
        {
            if (DeserializeKartei == null || !HasStoredFile(KarteiFilename)) { return null; }
            return await Task.Run(LoadKarteiWorker);
        }

        /// <summary>
        /// Walks the public fields and properties of obj. Any List&lt;&gt; member that is null is
        /// replaced with a new empty list. The walk recurses into list elements and into
        /// class-typed members outside the System namespace, so strings are skipped. Returns true
        /// if anything was replaced. Example: if kartei.Entries is null, it is set to an empty
        /// list, "kartei.Entries" is reported, and the method returns true.
        /// </summary>
        public static bool CheckNullList(object obj, string objName)
        {
            // A null object has nothing to repair and counts as unchanged.
            if (obj == null) return false;
            var result = false;
            var objType = obj.GetType();

            foreach (var field in objType.GetFields())
            {
                var memberType = field.FieldType;
                var memberPath = objName + "." + field.Name;
                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                {
                    var list = field.GetValue(obj) as IList;
                    if (list == null)
                    {
                        field.SetValue(obj, Activator.CreateInstance(memberType));
                        result = true;
                        AppCore.Report.UIFlow("CheckNullList", memberPath);
                        continue;
                    }
                    for (var i = 0; i < list.Count; i++)
                        result = CheckNullList(list[i], memberPath + $"[{i}]") || result;
                }
                else if (memberType.IsClass && memberType.Namespace != "System")
                {
                    var value = field.GetValue(obj);
                    if (value != null) { result = CheckNullList(value, memberPath) || result; }
                }

            }
            foreach (var property in objType.GetProperties())
            {
                var memberType = property.PropertyType;
                var memberPath = objName + "." + property.Name;
                // Properties get the same treatment as fields.
                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                {
                    var list = property.GetValue(obj) as IList;
                    if (list == null)
                    {
                        property.SetValue(obj, Activator.CreateInstance(memberType));
                        result = true;
                        AppCore.Report.UIFlow("CheckNullList", memberPath);
                        continue;
                    }
                    for (int i = 0; i < list.Count; i++)
                        result = CheckNullList(list[i], memberPath + $"[{i}]") || result;
                }
                else if (memberType.IsClass && memberType.Namespace != "System")
                {
                    var value = property.GetValue(obj);
                    if (value != null) { result = CheckNullList(value, memberPath) || result; }
                }

            }
            return result;
        }

        public void HandleDifferentPersistenceVersions(Kartei kartei)
        {
            var pv = SimpleStorage.EditGroup("persistenceVersion");
            // The stored version defaults to 1 when missing. The index is rewritten only if it is
            // older than version 2 and CheckNullList changed something.
            if (pv.Get("journalIndex", 1) < 2 && CheckNullList(kartei, "kartei"))
                StoreKartei(JsonConvert.SerializeObject(kartei));
            // The version is set to 2 whether or not a repair happened, so later loads skip the
            // check.
            pv.Put("journalIndex", 2);
        }

        Kartei LoadKarteiWorker()
        {
            try
            {
                string json;
                lock (karteiLock)
                {
                    json = Load(KarteiFilename);
                }
                // A null result makes CheckNullList return false, and null is returned to the
                // caller.
                var kartei = DeserializeKartei(json);
                HandleDifferentPersistenceVersions(kartei);
                return kartei;
            }
            catch (Exception e)
            {
                // Read or deserialization errors are reported and turned into a null result.
                AppCore.Report.Warning("can't load kartei data", e);
                return null;
            }
        }

        public void StoreKartei(string serializedKartei)
        {
            lock (karteiLock)
            {
                Store(KarteiFilename, serializedKartei);
            }
        }

        #endregion
    }
}
