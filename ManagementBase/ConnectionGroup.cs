/*
 * Group item with an overridable ToggleTestServers hook that does nothing by default.
 */
using AppCore.InputForm;

namespace ManagementBase
{
    public class ConnectionGroup : GroupItem
    {
        public ConnectionGroup (string name) : base (name)
        {
        }

        public virtual void ToggleTestServers ()
        {
        }
    }
}
