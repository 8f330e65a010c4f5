/*
 * Keeps persistent ear-tag counters in a SimpleStorage group. There is one shared series under
 * "om", or, when the settings ask for numbering by sex, separate series under "om_m" and "om_w".
 * Calf subforms draw numbers with Next and hand untouched ones back with GiveBack. Save raises the
 * counters to the tags actually sent. Set overwrites the counters from newer management data and
 * clears the cache, so each series reloads from storage on its next use.
 */
using System;
using System.Collections.Generic;

using PerpetualEngine.Storage;
using Brilavia.Data;

namespace Brilavia
{
	public class OhrmarkenStore
	{
		static SimpleStorage Storage = SimpleStorage.EditGroup("Ohrmarken");
		static Dictionary<string, Ohrmarken> stores = new Dictionary<string, Ohrmarken>();

		public static bool nachGeschlecht {
			get {
				return DataRetriever.Einstellungen.Nummernkreis.Om_NachGsl;
			}
		}

		/// <summary>
		/// Increments the trailing digit run with carry, keeping its width unless every digit was
		/// 9. Examples: "AT009" gives "AT010", "AB99" gives "AB100", "X" gives "X1", and null or
		/// empty gives "1".
		/// </summary>
		public static string NextNumber(string nr)
		{
			nr = nr ?? "";
			var chars = nr.ToCharArray();
			int i = chars.Length;
			while (--i >= 0) {
				var ch = chars[i];
				if (ch < '0' || ch > '9') {
					break;
				}
				if (ch != '9') {
					chars[i] = (char)(ch + 1);
					return new string(chars);
				}
				chars[i] = '0';
			}
			++i;
			nr = new string(chars);
			nr = nr.Substring(0, i) + "1" + nr.Substring(i);
			return nr;
		}

		/// <summary>
		/// Decrements the trailing digit run with borrow, e.g. "A10" gives "A09" and "AT010" gives
		/// "AT009".
		/// </summary>
		public static string PrevNumber(string nr)
		{
			nr = nr ?? "";
			var chars = nr.ToCharArray();
			int i = chars.Length;
			while (--i >= 0) {
				var ch = chars[i];
				if (ch < '0' || ch > '9') {
					break;
				}
				if (ch != '0') {
					chars[i] = (char)(ch - 1);
					return new string(chars);
				}
				chars[i] = '9';
			}
			++i;
			nr = new string(chars);
			nr = nr.Substring(0, i) + "9" + nr.Substring(i);
			return nr;
		}

		private static Ohrmarken GetOm(BezCodeset gs)
		{
			string code;
			// With numbering by sex, gs is dereferenced here, and any code other than m or w has
			// no series and yields null.
			if (nachGeschlecht) {
				switch (gs.Code) {
				case "m":
					code = "om_m";
					break;
				case "w":
					code = "om_w";
					break;
				default:
					return null;
				}
			}
			else {
				code = "om";
			}
			// Series are created once per key and cached, so a counter is read from storage only
			// on first use or after Set clears the cache.
			if (stores.ContainsKey(code)) {
				return stores[code];
			}
			var store = new Ohrmarken(code);
			stores.Add(code, store);
			return store;
		}

		public static string Next(BezCodeset gs)
		{
			if (gs == null) {
				return "";
			}
			var store = GetOm(gs);
			if (store != null) {
				return store.Next();
			}
			return "";
		}

		public static void GiveBack(BezCodeset gs, string om)
		{
			var store = GetOm(gs);
			if (store != null) {
				store.GiveBack(om);
			}
		}

		public static void Set(Brilavia.Data.ManagementData mdata)
		{
			// Counters are replaced only by data newer than the last applied date. A key whose new
			// value is null keeps its stored counter.
			if (Storage.Get<DateTime>("date") < mdata.ErstelltAm && mdata.Einstellungen != null) {
				Storage.Put<DateTime>("date", mdata.ErstelltAm);
				stores.Clear();

				var nk = mdata.Einstellungen.Nummernkreis;
				Store("om", nk.Om);
				Store("om_w", nk.Om_w);
				Store("om_m", nk.Om_m);
			}
		}

		private static void SetMax(ref string omv, string om)
		{
			if (omv == null) {
				omv = om;
				return;
			}
			if (om != null && om.CompareTo(omv) > 0) {
				omv = om;
			}
		}

		public static void Save(List<TierKaKalbDokumentation> kälber)
		{
			foreach (var kalb in kälber) {
				var g = DataRetriever.GetBezeichnerCodesets("GSL").Find(gs => gs.Id_Bez == kalb.Id_Bez_Gsl);
				if (g != null) {
					var store = GetOm(g);
					if (store != null) {
						// The counter rises only if this calf's tag sorts after it as text.
						store.SetMax(kalb.Ohrmarke);
					}
				}
			}
			foreach (var kv in stores) {
				kv.Value.Save();
			}
		}
		
		private static void Store(string key, string value)
		{
			if (value != null) {
				Storage.Put<string>(key, value);
			}
		}

		class Ohrmarken
		{
			private string key;
			private string lastOm;

			public Ohrmarken(string key)
			{
				this.key = key;
				lastOm = Storage.Get<string>(key);
			}

			public string Next()
			{
				// Each drawn number is stored immediately, so it is not handed out again unless
				// given back.
				lastOm = NextNumber(lastOm);
				Store(key, lastOm);
				return lastOm;
			}

			public void GiveBack(string om)
			{
				// Only the latest number rolls the counter back, and an older suggestion stays
				// used.
				if (om.CompareTo(lastOm) == 0) {
					lastOm = PrevNumber(om);
					Store(key, lastOm);
				}
			}

			public void SetMax(string om)
			{
				if (lastOm == null) {
					lastOm = om;
					return;
				}
				// The tags are ordered as text, not as numbers: "A9" sorts after "A10".
				if (om != null && om.CompareTo(lastOm) > 0) {
					lastOm = om;
				}
			}

			public void Save()
			{
				Store(key, lastOm);
			}
		}
	}
}
