/*
 * Static factories returning preset device configurations and the dispatcher base address for demo
 * and test setups. Each call returns a new struct value. The desktop and mobile presets share one
 * channel and password and differ only in DeviceId, while the admin preset uses its own channel.
 */
using System;

namespace BraroNia.Network
{
    public class DispatcherSettings
    {
        /// <summary>
        /// Holds the values a DispatcherClient needs: channel, password and accessing device id.
        /// </summary>
        public struct DeviceConfiguration
        {
            public string Channel { get; set; }
            public string Password { get; set; }
            public Guid DeviceId { get; set; }
        }

        public static DeviceConfiguration PreSharedDesktop()
        {
            return new DeviceConfiguration
            {
                Channel = "myDemoAppId",
                Password = "myDemoPassword",
                DeviceId = new Guid("00000003-0003-0003-0003-000000000003")
            };
        }

        public static DeviceConfiguration PreSharedMobile()
        {
            return new DeviceConfiguration
            {
                Channel = "myDemoAppId",
                Password = "myDemoPassword",
                DeviceId = new Guid("00000004-0004-0004-0004-000000000004")
            };
        }

        public static DeviceConfiguration PreSharedAdmin()
        {
            return new DeviceConfiguration
            {
                Channel = "myAdminAppId",
                Password = "myAdminPassword",
                DeviceId = new Guid("00000006-0006-0006-0006-000000000006")
            };
        }

        /// <summary>
        /// Ends with a slash, which DispatcherClient's constructor removes.
        /// </summary>
        public static String DispatcherURL()
        {
            return "https://dispatcher-staging.example/dispatcher-webapp/";
        }
    }
}
