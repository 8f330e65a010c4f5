/*
 * Base connection details handed to publishers; by default ShouldTryToPublish answers yes.
 */
namespace ManagementBase.Backends
{
    public class ConnectionInformation
    {
        public virtual bool ShouldTryToPublish()
        {
            return true;
        }
    }
}
