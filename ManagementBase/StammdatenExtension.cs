/*
 * Extension point with empty virtual hooks for new and inserted Stammdaten; subclasses override
 * only the hooks they need.
 */
using ManagementBase.Data;

namespace ManagementBase
{
    public class StammdatenExtension
    {
        public virtual void OnNewStammdaten (ManagementDataBase stammdaten)
        {
        }

        public virtual void OnInsert (ManagementDataBase stammdaten)
        {
        }
    }
}
