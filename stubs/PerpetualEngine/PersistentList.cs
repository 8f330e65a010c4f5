// Stand-in for PerpetualEngine.Storage (PersistentList, JsonPersistingList): one list per group, shared by every instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace PerpetualEngine.Storage
{
	static class ListRegistry
	{
		internal static readonly Dictionary<string, object> Lists = new Dictionary<string, object>();

		internal static void Clear()
		{
			lock (Lists)
				Lists.Clear();
		}
	}

	/// <summary>Keeps its items binary serialized (base64, so their types are [Serializable]) under the key "items" of
	/// its SimpleStorage group, and reads them on first use after a start.</summary>
	public class PersistentList<T> : IEnumerable<T> where T : IIdentifiable
	{
		protected readonly string group;
		protected readonly List<T> items;

		public event Action<T> Added = delegate { };
		public event Action<T> Updated = delegate { };
		public event Action<int, T> Removed = delegate { };

		public PersistentList(string group)
		{
			this.group = group;
			lock (ListRegistry.Lists) {
				if (!ListRegistry.Lists.TryGetValue(group, out var list))
					ListRegistry.Lists[group] = list = Load();
				items = (List<T>)list;
			}
		}

		protected virtual List<T> Load()
		{
			var data = new SimpleStorage(group).Get("items");
			return data == null ? new List<T>() : (List<T>)new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(data)));
		}

		protected virtual void Save()
		{
			var stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, items);
			new SimpleStorage(group).Put("items", Convert.ToBase64String(stream.ToArray()));
		}

		int IndexOf(string id) => items.FindIndex(i => i.Id == id);

		void Put(T item)
		{
			int index;
			lock (items) {
				index = IndexOf(item.Id);
				if (index < 0)
					items.Add(item);
				else
					items[index] = item;
				Save();
			}
			if (index < 0)
				Added(item);
			else
				Updated(item);
		}

		/// <summary>Adds the item, or replaces the one with the same Id.</summary>
		public virtual void Add(T item) => Put(item);

		public virtual void Update(T item) => Put(item);

		public void Update(string id)
		{
			T item;
			lock (items) {
				var index = IndexOf(id);
				if (index < 0)
					return;
				item = items[index];
			}
			Put(item);
		}

		public void Remove(string id)
		{
			T item;
			int index;
			lock (items) {
				index = IndexOf(id);
				if (index < 0)
					return;
				item = items[index];
				items.RemoveAt(index);
				Save();
			}
			Removed(index, item);
		}

		public bool Contains(string id)
		{
			lock (items)
				return IndexOf(id) >= 0;
		}

		public void Clear()
		{
			lock (items) {
				items.Clear();
				Save();
			}
		}

		public int Count {
			get {
				lock (items)
					return items.Count;
			}
		}

		public void ClearEventDelegates()
		{
			Added = delegate { };
			Updated = delegate { };
			Removed = delegate { };
		}

		List<T> Snapshot()
		{
			lock (items)
				return items.ToList();
		}

		public IEnumerable<T> Reverse()
		{
			var list = Snapshot();
			list.Reverse();
			return list;
		}

		public IEnumerable<T> Take(int count) => Snapshot().Take(count);

		public IEnumerator<T> GetEnumerator() => Snapshot().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>Keeps its items as JSON (with type names) under the key "items" of its SimpleStorage group.</summary>
	public class JsonPersistingList<T> : PersistentList<T> where T : IIdentifiable
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

		public JsonPersistingList(string group) : base(group)
		{
		}

		protected override List<T> Load()
		{
			var json = new SimpleStorage(group).Get("items");
			return json == null ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(json, settings);
		}

		protected override void Save()
		{
			new SimpleStorage(group).Put("items", JsonConvert.SerializeObject(items, typeof(List<T>), settings));
		}
	}
}
