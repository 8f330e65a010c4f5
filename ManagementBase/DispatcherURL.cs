/*
 * Chooses between the staging and productive dispatcher. A stored preference wins; otherwise,
 * builds that are not App Store builds use staging. URL returns the staging address, which the
 * STAGING_DISPATCHER_URL environment variable can replace, or the productive address.
 */
using PerpetualEngine.Storage;
using PerpetualEngine;
using AppCore;

namespace ManagementBase
{
    public class DispatcherURL
    {
        static SimpleStorage storage = "Preferences";
        public enum Option { staging, productive }

        static readonly string DispatcherTypeKey = "DispatcherType";

        public static Option DefaultDispatcherType {
            get {
                if (!We.Are.AppStore)
                    return Option.staging;
                else
                    return Option.productive;
            }
        }

        public static Option DispatcherType {
            get {
                var value = storage.Get (DispatcherTypeKey);
                if (value != null)
                    return value.ToEnum<Option> ();
                return DefaultDispatcherType;
            }
            set {
                // The enum name is stored as a string, and the getter turns it back with ToEnum.
                storage.Put (DispatcherTypeKey, value.ToString());
            }
        }

        /// <summary>
        /// After the key is removed, DispatcherType falls back to DefaultDispatcherType.
        /// </summary>
        public static void Reset ()
        {
            storage.Delete (DispatcherTypeKey);
        }

        public static string URL ()
        {
            return DispatcherType == Option.staging ?
                (System.Environment.GetEnvironmentVariable("STAGING_DISPATCHER_URL") ?? "https://dispatcher-staging.example/dispatcher-webapp/") :
                "https://dispatcher.example/dispatcher-webapp/";
        }
    }
}
