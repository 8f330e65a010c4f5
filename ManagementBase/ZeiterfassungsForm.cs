/*
 * Time-tracking form driven by an ArbeitszeitViewModel. Three action items and a toggle button
 * call the view model's token methods. The view model's OnStateChanged runs StateChanged, which
 * selects the visible items through ShowItems, refreshes the labels, and updates which actions are
 * enabled and the form icon. While the form is shown, a timer calls Refresh about once per second
 * so running times tick, and hiding the form clears that timer. Edits to the day note are passed
 * straight to AddBemerkung.
 */
using System;
using System.Linq;
using System.Text;
using AppCore;
using AppCore.InputForm;
using PerpetualEngine;
using PerpetualEngine.Storage;
using AppCore.Notifications;
using ManagementBase;

namespace ManagementBase
{
	#region zeit-erfassung
	public class ZeiterfassungsForm : Form
	{
		ArbeitszeitViewModel arbeitszeitController;
		IconButtonItem toggleButton;
		LabelItem beginLabel;
		LabelItem pausenLabel;
		HeadlineItem space1;
		LabelItem bruttoLabel;
		LabelItem nettoLabel;
		HeadlineItem space2;
		TextItem tagesNotiz;
		SimpleTimer timer;
		ActionItem workEnd;
		ActionItem workStart;
		ActionItem workBreak;

		public ZeiterfassungsForm() : base(Translate.Zeiterfassung)
		{
			// The view model loads the saved workday in its constructor, so the form opens in the
			// persisted state.
			arbeitszeitController = new ArbeitszeitViewModel();
			beginLabel = new LabelItem(Translate.Beginn);
			pausenLabel = new LabelItem(Translate.Pausen, true);
			space1 = new HeadlineItem("");
			bruttoLabel = new LabelItem(Translate.BruttoBisher);
			nettoLabel = new LabelItem(Translate.NettoBisher);
			space2 = new HeadlineItem("");
			tagesNotiz = new TextItem(Translate.Tagesnotiz, true);
			timer = SimpleTimer.Create();
			workStart = new ActionItem(Translate.Start, WorkStartTapped) { Icon = AppIcon.work_start_B };
			workBreak = new ActionItem(Translate.Pausen, WorkBreakTapped) { Icon = AppIcon.work_break_B };
			workEnd = new ActionItem(Translate.ArbeitstagBeenden, WorkEndTapped) { Icon = AppIcon.work_end_B };
			FormActionItems.Add(workStart);
			FormActionItems.Add(workBreak);
			FormActionItems.Add(workEnd);
			// Each Show starts the per-second refresh, and each Hide stops it.
			Show += NextSecond;
			Hide += timer.Clear;
			Init();
		}

		void Init()
		{
			// The subscription comes before the StateChanged call at the end of Init, so later
			// transitions also update the form.
			arbeitszeitController.OnStateChanged += StateChanged;

			//add controll button
			toggleButton = new IconButtonItem(Translate.Start, AppIcon.work_start_L) { Tapped = WorkStartTapped };

			// The note is trimmed before saving; an empty field stays null.
			tagesNotiz.ValueChanged += () => arbeitszeitController.AddBemerkung(tagesNotiz.Value?.Trim());

			// first startup disable out all
			if (arbeitszeitController.CurrentState == ArbeitszeitViewModel.State.Unknown)
			{
				// StateChanged below also shows the toggle for Unknown and Finished through
				// ShowItems.
				Add(toggleButton);
			}

			StateChanged();
		}

		private async void WorkEndTapped()
		{
			try
			{
				// If the user declines the confirmation, nothing is changed.
				if (!await SharedApp.Screen.ShowAlertMessage(Translate.ArbeitstagBeenden, Translate.ArbeitstagBeendenMessage, Translate.Ja, Translate.Nein).Confirmed())
				{
					return;
				}

				// A running pause is closed before the end token is written.
				if (arbeitszeitController.CurrentState == ArbeitszeitViewModel.State.Paused)
				{
					arbeitszeitController.AddPauseToken();
				}
				arbeitszeitController.AddArbeitszeitToken();

				// The summary form receives the same view model, so it sees the finished day.
				Open(new ZeiterfassungsZusammenfassungForm(arbeitszeitController));
			}
			catch (Exception)
			{
			}
		}

		private void WorkStartTapped()
		{
			//first init if it is ready to start new workday (otherwise labels are not refreshed)
			if (arbeitszeitController.CurrentState.Equals(ArbeitszeitViewModel.State.Finished))
			{
				// A finished day is cleared first, so the following token starts a fresh day.
				arbeitszeitController.Clear();
			}

			// get current state and run correct toggle
			if (arbeitszeitController.CurrentState.Equals(ArbeitszeitViewModel.State.Unknown))
			{
				arbeitszeitController.AddArbeitszeitToken();
			}
			else
			{
				arbeitszeitController.AddPauseToken();
			}
		}

		private void WorkBreakTapped()
		{
			arbeitszeitController.AddPauseToken();
		}

		private void AddOverviewItems()
		{
			ShowItems(beginLabel, pausenLabel, space1, bruttoLabel, nettoLabel, space2, tagesNotiz);
		}

		private void StateChanged()
		{
			switch (arbeitszeitController.CurrentState)
			{
				case ArbeitszeitViewModel.State.Unknown:
                case ArbeitszeitViewModel.State.Finished:
					ShowItems(toggleButton);
					break;
				case ArbeitszeitViewModel.State.Running:
					// In Running no pause is open, so completed and total pause counts are equal.
					// For example, one finished pause gives "2 more possible".
					if (arbeitszeitController.BeendetePausenCount() == 3)
					{
						pausenLabel.Name = Translate.KeineWeiterenPausenMöglich;
					}
					else
					{
						pausenLabel.Name = string.Format(Translate.WeiterePausenMöglich, (3 - arbeitszeitController.PausenCount()));
					}
					ShowItems(beginLabel, pausenLabel, space1, bruttoLabel, nettoLabel, space2, tagesNotiz);
					Refresh();
					break;
				case ArbeitszeitViewModel.State.Paused:
					AddOverviewItems();
					Refresh();
					break;
				default:
					// Reached only for values outside the four defined states.
					throw new NotImplementedException("state not supported yet");
			}

			// enable/disable controll buttons
			workStart.Enabled = arbeitszeitController.StartEnable;
			workBreak.Enabled = arbeitszeitController.BreakEnable;
			workEnd.Enabled = arbeitszeitController.EndEnable;

			// update icon
			UpdateIcon();
		}

		private void UpdateIcon()
		{
            // The general icon is shown both before the day starts and after it ends.
            if (arbeitszeitController.IsBeendet() || !arbeitszeitController.IsGestartet())
            {
                Icon = AppIcon.icon_zeiterfassung;
                return;
            }
            
            if( arbeitszeitController.IsPauseRunning())
            {
                Icon = AppIcon.pause_task_dark;  
            }
            else
			{
                Icon = AppIcon.start_task_dark;
			}
		}

		private void ShowItems(params FormItem[] items)
		{
			//remove old Items first
			int index = this.Items.Count;
			// Iterating backwards keeps the remaining indexes valid while items are removed.
			while (--index >= 0)
			{
				FormItem i = this.Items[index];
				if (!items.Contains(i))
				{
					Remove(i);
				}
			}
			//add new Items if not yet added
			foreach (var i in items)
			{
				// Items already present stay in place; missing ones are appended in the order
				// given.
				if (!this.Contains(i))
				{
					Add(i);
				}
			}
		}

		void Refresh()
		{
			// load data into overview
			var a = arbeitszeitController.Arbeitstag;
			// Labels are not refreshed until the day has started.
			if (arbeitszeitController.IsGestartet())
			{
				beginLabel.Summary = a.Start?.Zeitpunkt.ToLocalTime().ToShortTimeString();
				bruttoLabel.Summary = arbeitszeitController.BruttoWorkTimeStdMinSek;
				// During a pause, net time is frozen, so seconds are left out.
				var nw = arbeitszeitController.IsPauseRunning() ? arbeitszeitController.NettoWorkTimeStdMin : arbeitszeitController.NettoWorkTimeStdMinSek;
				nettoLabel.Summary = nw;

				// The text is reassigned only when it differs beyond trailing whitespace, so the
				// per-second refresh does not overwrite the field needlessly.
				if (tagesNotiz.Value?.TrimEnd() != arbeitszeitController.Tagesnotiz?.TrimEnd())
				{
					tagesNotiz.Value = arbeitszeitController.Tagesnotiz;
				}

				RefreshPauseLabel();
			}
		}

		void RefreshPauseLabel()
		{
			var a = arbeitszeitController.Arbeitstag;

			//pausen ist letzte
			StringBuilder sb = new StringBuilder();
			int pl = a.Pausen.Count;
			if (pl == 0)
			{
				sb.AppendLine(Translate.NochKeinePauseBegonnen);
			}

			for (int i = 0; i < pl; i++)
			{
				DateTime end = DateTime.UtcNow;
				// An open pause counts to now and shows seconds; a closed one shows whole minutes.
				// For example, 10:00:00 to 10:12:40 closed gives 12.
				bool noSeconds = true;
				string f = Translate.PausenSummary;

				if (a.Pausen[i].Ende != null)
				{
					end = a.Pausen[i].Ende.Zeitpunkt;
					noSeconds = false;
				}
				TimeSpan pause = end - a.Pausen[i].Start.Zeitpunkt;
				if (!noSeconds)
				{
					sb.AppendLine(string.Format(f, i + 1, (int)pause.TotalMinutes));
				}
				else
				{
					f = Translate.PausenSummaryWithSeconds;
					sb.AppendLine(string.Format(f, i + 1, (int)pause.TotalMinutes, pause.Seconds));
				}
			}
			pausenLabel.Summary = sb.ToString();
		}

		void NextSecond()
		{
			// The interval is slightly longer than one second, and each tick calls Refresh.
			this.timer.Repeat(TimeSpan.FromSeconds(1.00001), Refresh, false);
		}
	}
	#endregion
	
}
