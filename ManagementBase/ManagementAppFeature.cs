/*
 * Static feature switches: the map is off and the startup disclaimer is on by default.
 */
namespace ManagementBase
{
    public class ManagementAppFeature
    {
        public static bool Map = false;
        public static bool ShowDisclaimerOnStartUp = true;
    }
}
