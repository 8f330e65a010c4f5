/*
 * A sub-form for one stage, with two day counts named from and to. The Stadium is stored in the
 * form's Data. GetStadiumInterval reads it back together with the rounded day values that were
 * entered. The summary is rebuilt whenever either count changes.
 */
using AppCore;
using AppCore.InputForm;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public class StadiumItem : Form
	{
		NumberEntryItem von;
		NumberEntryItem bis;

		public class Stadium
		{
			readonly string _kürzel;
			readonly string _name;

			public string Kuerzel
			{
				get { return _kürzel; }
			}

			public string Name
			{
				get { return _name; }
			}

			public Stadium(string kürzel, string name)
			{
				_kürzel = kürzel;
				_name = name;
			}
		}

		public class StadiumInterval
		{
			public int? Von { get; set; }
			public int? Bis { get; set; }
			public Stadium Stadium { get; set; }
		}

		public StadiumItem(Stadium stadium)
			: base(stadium.Name)
		{
			// The Stadium is kept in Data and read back by GetStadiumInterval.
			this.Data = stadium;

			von = new NumberEntryItem("Tage von");
			bis = new NumberEntryItem("Tage bis");

			von.ValueChanged += UpdateSummary;
			bis.ValueChanged += UpdateSummary;

			this.AddAll(new FormItem[] {
				von,
				bis
			});
		}

		/// <summary>
		/// A null bound leaves its entry empty.
		/// </summary>
		public StadiumItem(Stadium stadium, StadiumInterval interval)
			: this(stadium)
		{
			if (interval.Von != null)
			{
				von.Value = interval.Von.Value;
			}

			if (interval.Bis != null)
			{
				bis.Value = interval.Bis.Value;
			}
		}

		public StadiumInterval GetStadiumInterval()
		{
			var i = new StadiumInterval
			{
				Stadium = this.Data as Stadium
			};

			// An empty entry leaves the bound null rather than zero.
			if (von.HasValue)
			{
				i.Von = von.RoundedValue;
			}

			if (bis.HasValue)
			{
				i.Bis = bis.RoundedValue;
			}

			return i;
		}

		/// <summary>
		/// Counts of zero or less are omitted. From 3 and to 0 gives "von 3 Tage", 3 and 10 give
		/// "von 3 bis 10 Tage", and neither gives an empty summary.
		/// </summary>
		void UpdateSummary()
		{
			var s = "";

			var vonTage = von.RoundedValue;
			var bisTage = bis.RoundedValue;
			if (vonTage > 0)
			{
				s = "von " + vonTage;
			}
			if (bisTage > 0)
			{
				if (s.Length > 0)
				{
					s += " ";
				}
				s = s + "bis " + bisTage;
			}
			if (s.Length > 0)
			{
				s += " Tage";
			}

			this.Summary = s;
		}


	}
}
