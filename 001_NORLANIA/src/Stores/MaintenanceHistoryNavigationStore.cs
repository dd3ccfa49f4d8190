/*
 * Derives from WindowNavigationStore and adds no members or behavior.
 */
namespace NORLANIA.Stores
{
    public class MaintenanceHistoryNavigationStore : WindowNavigationStore
    {
        public MaintenanceHistoryNavigationStore()
        {

        }
    }
}
