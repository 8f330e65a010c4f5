/*
 * Drives the pairing screen. With no active backend it shows each backend's optional how-to group
 * and connection group, and waits for any backend to authorize. Once authorized, or if a backend
 * is already active, it clears itself and shows a status label with an optional back button. The
 * label then follows operation state changes from the message bus until initialization completes.
 * A refresh on the connection screen toggles test servers in every connection group.
 */
using System.Linq;
using System.Threading.Tasks;
using AppCore;
using AppCore.InputForm;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public class KopplungsForm : Form
	{
		protected DataCenter dataCenter;
		protected GroupItem statusGroup;

		protected LabelItem statusLabel = new LabelItem
		(
			Translate.ImportWirdVorbereitet
		);

		public KopplungsForm(DataCenter center) : base(Translate.Anmelden)
		{
			dataCenter = center;
			// An already active backend skips the connection groups; refresh is then not hooked to
			// ToggleTestServers.
			if (dataCenter.ActiveBackend != null)
			{
				Authorized();
				return;
			}
			AddEntries();
			OnRefresh += ToggleTestServers;
		}

		protected virtual void AddEntries()
		{
			foreach (var backend in dataCenter.Backends)
			{
				var intro = backend.CreateHowtoGroup();
				if (intro != null)
				{
					this.Add(intro);
				}
				this.Add(backend.CreateConnectionGroup());
				// Every backend's Authorized event points here; Authorized unsubscribes all of
				// them first, so a later event from another backend does not rebuild the form.
				backend.Authorized += Authorized;
			}
		}

		protected void Authorized()
		{
			foreach (var backend in dataCenter.Backends)
			{
				backend.Authorized -= Authorized;
			}
			dataCenter.InitializationComplete += InitComplete;

			Clear();

			statusGroup = new GroupItem("");

			statusGroup.Add(statusLabel);

			// On Android the demo backend gets no back button; every other case gets one.
			if (We.Are.Android)
			{
				if (!(dataCenter.ActiveBackend is Backends.DemoBackend))
				{
					AddBackButton();
				}
			}
			else
			{
				AddBackButton();
			}

			this.Add(statusGroup);

			MessageBus.Register(new OperationStateChangedConfig().Execute(UpdateState));
		}

		private void InitComplete()
		{
			MessageBus.UnRegister(this);
			dataCenter.InitializationComplete -= InitComplete;
		}

		protected void AddBackButton()
		{
			statusGroup.Add(new ButtonItem(Translate.ZurueckZurKopplungsseite)
			{
				Tapped = BackButtonTapped,
				Icon = AppIcon.x_dark
			}
					);
		}

		void BackButtonTapped()
		{
			MessageBus.UnRegister(this);
			// ResetKopplung also drops every registered config flagged UnregisterOnReset.
			MessageBus.ResetKopplung();
		}

		/// <summary>
		/// Download and import states map to fixed translated texts. Update operations show their
		/// own message on start, and leave the label unchanged when finished. Any other error shows
		/// its message in the header, and everything else becomes the label text; for example, a
		/// DownloadOperation in a state other than those three falls through and its Msg becomes
		/// the label.
		/// </summary>
		protected void UpdateState(Operation o)
		{
			if (o is DownloadOperation)
			{
				switch ((o as DownloadOperation).State)
				{
					case OperationState.GoingToStart:
						statusLabel.Name = Translate.DownloadGestartet;
						// Starting clears an error header left by an earlier failure.
						statusGroup.HeaderShowsError = false;
						statusGroup.Header = "";
						return;
					case OperationState.Error:
						statusLabel.Name = Translate.DownloadFehler;
						statusGroup.HeaderShowsError = true;
						return;
					case OperationState.Finished:
						statusLabel.Name = Translate.DownloadFertiggestellt;
						return;
				}
			}

			if (o is ImportOperation)
			{
				switch ((o as ImportOperation).State)
				{
					case OperationState.GoingToStart:
						statusLabel.Name = Translate.ImportGestartet;
						statusGroup.HeaderShowsError = false;
						statusGroup.Header = "";
						return;
					case OperationState.Error:
						statusLabel.Name = Translate.ImportError;
						statusGroup.HeaderShowsError = true;
						return;
					case OperationState.Finished:
						statusLabel.Name = Translate.ImportFertig;
						return;
				}
			}

			if (o is UpdateOperation)
			{
				if (o.State == OperationState.GoingToStart)
				{
					statusLabel.Name = o.Msg;
					statusGroup.HeaderShowsError = false;
					statusGroup.Header = "";
					return;
				}
				if (o.State == OperationState.Finished)
				{
					return;
				}
			}

			if (o.State == OperationState.Error)
			{
				statusGroup.HeaderShowsError = true;
				statusGroup.Header = o.Msg;
				return;
			}

			statusLabel.Name = o.Msg;
		}

		/// <summary>
		/// Flips test server visibility on each ConnectionGroup in this form and returns a text for
		/// the refresh handler.
		/// </summary>
		async Task<string> ToggleTestServers()
		{
			Report.UIFlow(this, "showing testservers");
			foreach (var ctrl in this.OfType<ConnectionGroup>())
			{
				ctrl.ToggleTestServers();
			}
			return "toggled test servers";
		}

	}
}
