/*
 * Defines an abstract record that carries an id and base documentation data, and a generic store
 * that keeps records of one subtype in a JSON-persisting list. Put inserts or updates by id, and
 * Remove ignores unknown ids. The store passes the list's add, update and remove notifications on
 * as its own events, typed to the base record. Enumerating the store walks the persisted list.
 */
using System;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using ManagementBase.Data;
using System.Collections;
using System.Collections.Generic;

namespace ManagementBase
{
    /// <summary>
    /// With opt-in serialization only members marked JsonProperty are written, which in this class
    /// is Id alone.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BuchungsState : IIdentifiable
    {
        /// <summary>
        /// Json.NET uses this constructor when deserializing and matches its parameters to JSON
        /// values by name.
        /// </summary>
        [JsonConstructor]
        public BuchungsState(DokumentationBase data, string id)
        {
            BaseData = data;
            Id = id;
        }

        #region Identity

        [JsonProperty]
        public string Id { get; protected set; }

        #endregion

        #region See Properties

        /// <summary>
        /// No setter: it reads false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsRunning { get; }
        public virtual DokumentationBase BaseData { get; protected set; }
        /// <summary>
        /// Reads through BaseData, so it throws while BaseData is null.
        /// </summary>
        public DateTime Zeitpunkt => BaseData.Zeitpunkt;
        /// <summary>
        /// Day and abbreviated month in the current culture, with no year.
        /// </summary>
        public string Date => Zeitpunkt.ToString("d MMM");

        public abstract DokumentationsForm CreateEditForm();

        public abstract string Name { get; }
        public abstract string Summary { get; }
        #endregion

        #region Wellness

        public abstract bool IsIntact { get; }

        #endregion
    }

    public class BuchungsStore<T> : IBuchungsStore, IEnumerable<BuchungsState>, IEnumerable where T : BuchungsState
    {
        #region Fields and Properties

        PersistentList<T> documentations;

        public BuchungsStore(string storageIdentifier)
        {
            documentations = new JsonPersistingList<T>(storageIdentifier);
            // Each lambda reads the event field when it runs, so handlers swapped in later, for
            // example by ClearEventDelegates, still receive the list's notifications.
            documentations.Added += (o) => Added(o);
            documentations.Updated += (o) => Updated(o);
            // The list also reports an index, which is dropped here.
            documentations.Removed += (i,o) => Removed(o);
        }

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<BuchungsState> Added = (a) => { };
        public event Action<BuchungsState> Updated = (a) => { };
        public event Action<BuchungsState> Removed = (a) => { };
        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in documentations)
            {
                yield return item;
            }
        }
        IEnumerator<BuchungsState> IEnumerable<BuchungsState>.GetEnumerator()
        {
            foreach (var item in documentations)
            {
                yield return item;
            }
        }

        /// <summary>
        /// A null value or any value that is not a T fails the type test and throws
        /// NotSupportedException.
        /// </summary>
        public void Put(BuchungsState value)
        {
            if (!(value is T))
                throw new NotSupportedException();
            Put(value as T);
        }

        /// <summary>
        /// Upsert by Id: an unknown id is added and a known id is updated. A null value throws on
        /// value.Id.
        /// </summary>
        public void Put(T value)
        {
            if (!documentations.Contains(value.Id))
            {
                documentations.Add(value);
                return;
            }
            documentations.Update(value);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Removing an id that is not stored does nothing.
        /// </summary>
        public void Remove(string id)
        {
            if (documentations.Contains(id))
                documentations.Remove(id);
        }

        public void Clear() { documentations.Clear(); }

        /// <summary>
        /// Replaces every subscriber with a no-op. The list keeps raising notifications through the
        /// constructor lambdas, but they now reach nobody.
        /// </summary>
        public void ClearEventDelegates()
        {
            Added = a => { };
            Removed = a => { };
            Updated = a => { };
        }

        #endregion
    }
}
