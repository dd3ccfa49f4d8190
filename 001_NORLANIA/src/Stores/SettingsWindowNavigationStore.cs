/*
 * A WindowNavigationStore subtype that adds no members.
 */
namespace NORLANIA.Stores
{
    public class SettingsWindowNavigationStore : WindowNavigationStore
    {
    }
}
