/*
 * Keeps one process-wide dispatcher configuration and builds a content client from it for either
 * this device or the remote software. PairingController writes AppDispatcherConfig when a pairing
 * is set and sets it to null when the pairing is cleared. Each DispatcherUser reads that
 * configuration once, in its constructor.
 */
using AppCore;
using AppCore.Logic.Network;
using BraroNia.Network;
using Newtonsoft.Json;
using System;

namespace ManagementBase
{
    public class DispatcherUser
    {
        public class DispatcherConfig {
            public string DispatcherBaseAddress { get; set; }
            public System.Net.NetworkCredential Credentials { get; set; }
            public string Channel { get; set; }
            public Guid DeviceIdMyself { get; set; }
            public Guid DeviceIdRemoteSoftware { get; set; }
        }

        public static DispatcherConfig AppDispatcherConfig { get; set; }

        public DispatcherClient Client { get; set; }

        public enum Target {
            Myself,
            RemoteSoftware
        }

        /// <summary>
        /// When no configuration exists yet, Client stays null, so callers must check it. Later
        /// configuration changes do not reach a client that was already created.
        /// </summary>
        public DispatcherUser(Target target) {
            if (AppDispatcherConfig == null)
                return;

            this.Client = DispatcherClient.CreateForContent(
                           AppDispatcherConfig.DispatcherBaseAddress,
                           AppDispatcherConfig.Credentials,
                           AppDispatcherConfig.Channel,
                           DeviceId(target));
        }

        /// <summary>
        /// Maps the target to the matching device id in the configuration. It is only reached after
        /// the constructor has checked that the configuration is not null.
        /// </summary>
        static Guid DeviceId(Target target) {
            switch (target) {
                case Target.Myself: return AppDispatcherConfig.DeviceIdMyself;
                case Target.RemoteSoftware: return AppDispatcherConfig.DeviceIdRemoteSoftware;
                default: throw new ApplicationException("Unexpected enum value.");
            }
        }
    }
}
