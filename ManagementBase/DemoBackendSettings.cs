namespace ManagementBase
{
    /// <summary>
    /// Backend settings that pass the fixed "DemoSettings" name to the base class.
    /// </summary>
    public class DemoBackendSettings : BackendSettings
    {
        #region Constructor

        public DemoBackendSettings() : base("DemoSettings")
        { }

        #endregion

    }
}
