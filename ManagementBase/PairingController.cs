/*
 * Manages the pairing between this device and the remote software. A pairing can be set up online
 * with a TAN, created as a demo from pre-shared settings, restored from storage or cleared. Every
 * change goes through SetPairing, which writes or clears DispatcherUser.AppDispatcherConfig, the
 * configuration that new DispatcherUser clients read. PairingPersistence must be assigned before
 * HasStoredPairing, RestorePairing, ClearPairing or a successful SetupPairing is used.
 */
using System;
using BraroNia.Network;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using AppCore;
using PerpetualEngine.Storage;

namespace ManagementBase
{
    public class PairingController
    {
        public readonly string ProductiveChannel;

        public IPairingPersistence PairingPersistence;

        string channel;
        Pairing pairing;

        public PairingController(string productiveChannel) {
            this.ProductiveChannel = productiveChannel;
        }

        public bool HasStoredPairing {
            get { return PairingPersistence.HasStoredPairing; }
        }

        public bool HasPairing {
            get { return pairing != null; }
        }

        public void RestorePairing() {
            SetPairing(PairingPersistence.Restore());
        }

        /// <summary>
        /// The request and commit run on a worker thread using the productive channel. If they
        /// throw, the pairing stays unchanged and false is returned. If storing throws, the new
        /// pairing is already active but false is still returned. Only WebException is logged;
        /// every other exception just returns false.
        /// </summary>
        public async Task<bool> SetupPairing(int tan) {
            try {
                SetPairing(await Task.Run(() => SetupPairing(tan, ProductiveChannel)));
                StorePairing();
            } catch (Exception x) {
                var logInfo = $"SetupPairing(tan:{  tan })";
                if (x is WebException) {
					global::AppCore.Report.NetworkCommunication(this, "Network error during "+logInfo, (x as WebException).Message);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The demo pairing is not stored, so it does not survive a restart through RestorePairing.
        /// </summary>
        public void SetupDemoPairing() {
            SetPairing(CreateDemoPairing());
        }

		public void ClearPairing() {
			// Stored data is removed first, then the in-memory pairing and the dispatcher
			// configuration.
			PairingPersistence.Clear();
			SetPairing(null);
		}

        private void SetPairing(Pairing pairing) {
            this.pairing = pairing;
            if (pairing != null) {
				// The channel has to be set first, because the configuration below copies the
				// channel field. The initiand id is used as both the credential user name and this
				// device's id.
				SetChannelFromDevice(pairing.InitiandId);
                DispatcherUser.AppDispatcherConfig = new DispatcherUser.DispatcherConfig {
                    DispatcherBaseAddress = DispatcherURL.URL(),
                    Credentials = new NetworkCredential(pairing.InitiandId.ToString(), pairing.Password),
                    Channel = channel,
                    DeviceIdMyself = pairing.InitiandId,
                    DeviceIdRemoteSoftware = pairing.InitiatorId,
                };
            }
            else {
                channel = null;
                DispatcherUser.AppDispatcherConfig = null;
            }
        }

        void StorePairing() {
            PairingPersistence.Store(pairing);
        }

        /// <summary>
        /// Uses the pre-shared desktop settings as initiator and the pre-shared mobile settings as
        /// initiand, a TAN of -1 and all four status flags set to true.
        /// </summary>
        Pairing CreateDemoPairing() {
            var demo = DispatcherSettings.PreSharedMobile();
            var other = DispatcherSettings.PreSharedDesktop();
            return new Pairing {
                TAN = -1,
                InitiatorId = other.DeviceId,
                InitiandId = demo.DeviceId,
                Password = demo.Password,
                Status = new PairingStatus {
                    PairedByInitiator = true,
                    PairedByInitiand = true,
                    CommittedByInitiator = true,
                    CommittedByInitiand = true,
                }
            };
        }

		void SetChannelFromDevice(Guid deviceId) {
            var device = DispatcherSettings.PreSharedMobile();
            // Only the pre-shared mobile device id gets that device's own channel; any other id
            // gets the productive channel. A restored demo pairing therefore keeps the demo
            // channel.
            if (deviceId == device.DeviceId)
				channel = device.Channel;
			else
				channel = ProductiveChannel;
		}

		async static Task<Pairing> SetupPairing(int tan, string channel) {
			var client = CreatePairingClient(channel);
			// The pairing returned by the request is the result; the commit for the same TAN must
			// succeed as well, or the exception reaches the caller.
			Pairing pairing = await client.RequestPairingAsync(tan, false);
			await client.CommitPairingAsync(tan, false);
			return pairing;
		}

        static DispatcherClient CreatePairingClient(string channel) {
            var device = DispatcherSettings.PreSharedMobile();
            // The pairing client always authenticates with the pre-shared mobile credentials,
            // whatever pairing is later set.
            return DispatcherClient.CreateForPairing(DispatcherURL.URL(), new NetworkCredential(device.DeviceId.ToString(), device.Password), channel);
        }

        static SimpleStorage Storage { get => SimpleStorage.EditGroup("Preferences"); }
    }
}
