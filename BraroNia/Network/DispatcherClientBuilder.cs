/*
 * Fluent builder that collects connection settings and passes them to DispatcherClient's public
 * constructor in Build. Each With method overwrites one field and returns the same builder, so the
 * last call for a setting wins.
 */
using System;

namespace BraroNia.Network
{
    public class DispatcherClientBuilder
    {
        String dispatcherBaseAddress;
        Guid accessingDevice;
        Guid[] targetDevices;
        String password;
        String channel;

        public DispatcherClientBuilder() {}

        public DispatcherClientBuilder WithDispatcherBaseAddress(string uri)
        {
            dispatcherBaseAddress = uri;
            return this;
        }

        public DispatcherClientBuilder WithAccessingDevice(Guid deviceId)
        {
            accessingDevice = deviceId;
            return this;
        }

        public DispatcherClientBuilder WithTargetDevice(Guid deviceId)
        {
            // Replaces any list set earlier with a one-element array.
            targetDevices = new[] { deviceId };
            return this;
        }

        /// <summary>
        /// Keeps the caller's array itself; if never called, targetDevices stays null and the
        /// client gets no device ids.
        /// </summary>
        public DispatcherClientBuilder WithTargetDevices(params Guid[] deviceIds)
        {
            targetDevices = deviceIds;
            return this;
        }

        public DispatcherClientBuilder WithPassword(String password)
        {
            this.password = password;
            return this;
        }

        public DispatcherClientBuilder WithChannel(String channel)
        {
            this.channel = channel;
            return this;
        }

        /// <summary>
        /// No validation happens here, so an empty target list is accepted; the base address must
        /// be set, because the constructor calls TrimEnd on it.
        /// </summary>
        public DispatcherClient Build()
        {
            return new DispatcherClient(dispatcherBaseAddress, accessingDevice, password, channel, targetDevices);
        }
        }
    }
