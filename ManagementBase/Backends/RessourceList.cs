/*
 * Base for a JSON-persisted list of T stored in the "Katalog" storage group under a per-subclass
 * key. Content loads lazily on first read and becomes an empty list when nothing is stored.
 * Assigning it saves the list and raises Updated on the UI thread. Clear drops both the cached
 * list and the stored entry, so the next read reloads.
 */
using System;
using System.Collections.Generic;
using AppCore;
using PerpetualEngine.Storage;
using Newtonsoft.Json;

namespace ManagementBase.Backends
{
    public abstract class RessourceList<T>
    {
        public event Action<List<T>> Updated = delegate { };
        private string storageKey;
        private List<T> content;

        protected SimpleStorage storage = SimpleStorage.EditGroup("Katalog");

        protected RessourceList(string storageKey)
        {
            this.storageKey = storageKey;
        }

        public string Id { get => storageKey; }

        public List<T> Content
        {
            get
            {
                if (content == null)
                {
                    content = Load();
                }
                return content;
            }
            set
            {
                content = value;
                ContentChanged();
            }
        }

        protected void ContentChanged()
        {
            Save();
            UIThread.Run(() => Updated(content));
        }

        void Save()
        {
            // Goes through the Content getter, so a null content is first reloaded from storage
            // before being written.
            storage.Put(storageKey, JsonConvert.SerializeObject(Content));
        }

        List<T> Load()
        {
            string json = storage.Get(storageKey, "[]");
            return JsonConvert.DeserializeObject<List<T>>(json);
        }

        public virtual void Clear()
        {
            content = null;
            storage.Delete(storageKey);
        }


        public abstract object Import(string json);
    }
}
