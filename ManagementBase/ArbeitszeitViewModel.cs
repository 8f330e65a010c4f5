/*
 * Tracks a single workday as a small state machine (Unknown, Running, Paused, Finished) and
 * formats its gross and net working times. The constructor loads the day from the SimpleStorage
 * group "Zeiterfassung" under "currentArbeitstag" and derives the state from which timestamps
 * exist. Each change of CurrentState serializes the day back to storage and raises OnStateChanged.
 * The token methods stamp the current UTC time and last known position, move the state, and queue
 * a PublishableArbeitstag on SharedManagementApp.ArbeitstagQueue.
 */
using System;
using Newtonsoft.Json;
using AppCore;
using PerpetualEngine.Storage;
using System.Linq;
using PerpetualEngine.WebServices;
using System.Runtime.CompilerServices;
using AppCore.InputForm;
using ManagementBase.Data;

namespace ManagementBase
{
	public class ArbeitszeitViewModel
	{
		/// <summary>
		/// Starts with an empty delegate, so raising it needs no null check when nobody has
		/// subscribed.
		/// </summary>
		public event Action OnStateChanged = delegate { };

		public enum State
		{
			Unknown,
			Running,
			Paused,
			Finished
		};

		private State currentState;

		public State CurrentState
		{
			get
			{
				return currentState;
			}
			set
			{
				// Assigning the current value again returns here, so it neither saves nor
				// notifies.
				if (currentState.Equals(value)) { return; }
				currentState = value;
				// Persistence is tied to state changes: the token methods write the workday to
				// storage only through this assignment.
				Save();
				OnStateChanged();
			}
		}

		public string NettoWorkTimeStdMin
		{
			get
			{
				// Hours come from the floored TotalHours, so durations of a day or more keep
				// counting up. For example, 26 h 5 min yields 26 and 5, not 2 and 5.
				return string.Format(worktimeStdMin, Math.Floor(Nettoarbeitszeit.TotalHours), Nettoarbeitszeit.Minutes);
			}
		}

		public string NettoWorkTimeStdMinSek
		{
			get
			{
				return string.Format(worktimeStdMinSek, Math.Floor(Nettoarbeitszeit.TotalHours), Nettoarbeitszeit.Minutes, Nettoarbeitszeit.Seconds);
			}
		}

		TimeSpan BruttoWorkTimeDuration(){
			// Measures to Ende once the day is finished and otherwise to now. Start must be set,
			// because Start.Zeitpunkt is read without a check.
			return  ((IsBeendet() ? Arbeitstag.Ende.Zeitpunkt : DateTime.UtcNow) - Arbeitstag.Start.Zeitpunkt);
		}

		public string BruttoWorkTimeStdMin
		{
			get
			{
				TimeSpan t = BruttoWorkTimeDuration();
				return string.Format(worktimeStdMin, Math.Floor(t.TotalHours), t.Minutes);
			}
		}

		public string BruttoWorkTimeStdMinSek
		{
			get
			{
				TimeSpan t = BruttoWorkTimeDuration();
				return string.Format(worktimeStdMinSek, Math.Floor(t.TotalHours), t.Minutes, t.Seconds);
			}
		}

		private string worktimeStdMin = Translate.ZeitStundenMinuten;
		private string worktimeStdMinSek = Translate.ZeitStundenMinutenSekunden;

		public TimeSpan Nettoarbeitszeit
		{
			get
			{
				// A day that has not started reports zero net time.
				if (Arbeitstag.Start == null) { return TimeSpan.FromSeconds(0); }

				TimeSpan bruttoworktime = (Arbeitstag.Ende != null ? Arbeitstag.Ende.Zeitpunkt : DateTime.UtcNow) - Arbeitstag.Start.Zeitpunkt;
				TimeSpan pausenZeit = TimeSpan.FromSeconds(0);

				if (Arbeitstag.Pausen != null)
				{
					Arbeitstag.Pausen.ForEach(p =>
					{
						// An open pause counts up to now. For example, with work from 08:00 to now
						// (12:00), a pause from 10:00 to 10:15 and an open one since 11:50, pauses
						// total 25 min and net is 3 h 35 min.
						pausenZeit += (p.Ende?.Zeitpunkt) != null ? p.Ende.Zeitpunkt - p.Start.Zeitpunkt : DateTime.UtcNow - p.Start.Zeitpunkt;
					});
				}

				return bruttoworktime - pausenZeit;
			}
		}

		public string Tagesnotiz
		{
			get
			{
				return Arbeitstag.Tagesnotiz;
			}
		}

		public Data.Arbeitstag Arbeitstag { get; private set; }

		public ArbeitszeitViewModel()
		{
			Init();
		}	

		public void Clear ()
		{
			Arbeitstag = new Data.Arbeitstag();
			// Replaces the day and then sets Unknown, so the empty day is saved whenever the state
			// actually changes.
			CurrentState = State.Unknown;
		}

		protected ArbeitszeitViewModel(Data.Arbeitstag arbeitstag)
		{
			// This constructor skips Init: nothing is loaded, and the state keeps the enum default
			// Unknown without saving.
			Arbeitstag = arbeitstag;
		}

		private void Init()
		{
			// load workday
			var savedArbeitsTag = SimpleStorage.EditGroup("Zeiterfassung").Get("currentArbeitstag");
			if (string.IsNullOrEmpty(savedArbeitsTag))
			{
				Arbeitstag = new Data.Arbeitstag();
			}
			else
			{
				try
				{
					Arbeitstag = JsonConvert.DeserializeObject<Data.Arbeitstag>(savedArbeitsTag);
				}
				catch (JsonException)
				{
					// Unparseable saved JSON falls back to an empty day instead of failing
					// construction.
					Arbeitstag = new Data.Arbeitstag();
					// stay silent
				}
			}

			//init state by available values
			if (IsBeendet())
			{
				// Finished is tested first because a finished day also has a Start, and Paused
				// before Running because an open pause also implies a Start.
				CurrentState = State.Finished;
			}
			else if (IsPauseRunning())
			{
				CurrentState = State.Paused;
			}
			else if (IsGestartet())
			{
				CurrentState = State.Running;
			}
			else
			{
				CurrentState = State.Unknown;
			}
		}

		private void Save()
		{
			string workdayAsJson = JsonConvert.SerializeObject(Arbeitstag);
			// save workday into shared preferences as json
			SimpleStorage.EditGroup("Zeiterfassung").Put("currentArbeitstag", workdayAsJson);
		}

		public bool IsPauseRunning()
		{
			// A pause is running when the last span has no end. A null or empty Pausen list gives
			// false.
			return Arbeitstag.Pausen?.LastOrDefault() != null && Arbeitstag.Pausen.LastOrDefault().Ende == null;
		}

		public void AddPauseToken()
		{
			Data.Zeitstempel newPauseToken = CreateToken();
			// The pause button toggles: it closes the open pause and resumes Running, or opens a
			// new span and switches to Paused.
			if (IsPauseRunning())
			{
				if (Arbeitstag.Pausen != null)
				{
					// pause allready running so update it
					Arbeitstag.Pausen.Last().Ende = newPauseToken;
				}
				CurrentState = State.Running;
			}
			else {
				
				#region neuen Pausenzeitspanne definieren

				Arbeitstag.Pausen.Add(new Data.Arbeitstag.Zeitspanne() { Start = newPauseToken });
				CurrentState = State.Paused;
				#endregion
			}

			Arbeitstag.LastUpdate = newPauseToken.Zeitpunkt;
			// Each call queues a new wrapper with its own Id that references the same Arbeitstag
			// object.
			SharedManagementApp.ArbeitstagQueue.Add (new PublishableArbeitstag(Arbeitstag));
			
		}

		public void AddArbeitszeitToken()
		{
			// An open pause is closed first. That inner call also sets Running and queues its own
			// item, so ending the day produces two queue entries.
			if (IsPauseRunning()) {
				AddPauseToken ();
			}
			Data.Zeitstempel newArbeitstagZeitstempel = CreateToken();
			// The first work token becomes the start, and any later one becomes the end.
			if (Arbeitstag.Start == null)
			{
				// work was not active so set token as begin
				Arbeitstag.Start = newArbeitstagZeitstempel;
				CurrentState = State.Running;
			}
			else
			{
				// work is active but in arbeit and so the new token is the end token
				Arbeitstag.Ende = newArbeitstagZeitstempel;
				CurrentState = State.Finished;
			}
			Arbeitstag.LastUpdate = newArbeitstagZeitstempel.Zeitpunkt;
			SharedManagementApp.ArbeitstagQueue.Add (new PublishableArbeitstag(Arbeitstag));
		}

		public void AddBemerkung(string bemerkung)
		{
			Arbeitstag.Tagesnotiz = bemerkung;
			Arbeitstag.LastUpdate = DateTime.UtcNow;

			// A note changes no state, so it is saved directly here and is not queued for
			// publishing.
			Save();


		}

		Data.Zeitstempel CreateToken()
		{
			// Without a known position, both coordinates are stored as NaN.
			var pos =  AppCore.LocationManager.LastPosition;
			return new Data.Zeitstempel()
			{
				Zeitpunkt = DateTime.UtcNow,
				Longitude = pos == null ? double.NaN : pos.Longitude,
				Latitude = pos == null ? double.NaN : pos.Latitude
			};
		}

		public int PausenCount()
		{
			int count = 0;
			if (Arbeitstag.Pausen != null)
			{
				count = Arbeitstag.Pausen.Count;
			}

			return count;
		}

		public int BeendetePausenCount()
		{
			// An open pause is not counted as finished. For example, 3 spans with the last one
			// open gives 2.
			return PausenCount() - (IsPauseRunning() ? 1 : 0);
		}

		public bool IsGestartet()
		{
			return Arbeitstag.Start != null;
		}

		public bool IsBeendet()
		{
			return Arbeitstag.Ende != null;
		}


		public bool StartEnable { get { return CurrentState == State.Unknown || CurrentState == State.Paused || CurrentState == State.Finished; } }
		/// <summary>
		/// Breaks are offered only while running and until three pauses have been completed.
		/// </summary>
		public bool BreakEnable { get { return CurrentState == State.Running && BeendetePausenCount() < 3; } }
		public bool EndEnable { get { return CurrentState == State.Running || CurrentState == State.Paused; } }
	}
}
