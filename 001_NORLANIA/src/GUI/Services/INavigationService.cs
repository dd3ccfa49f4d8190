/*
 * Declares a single parameterless Navigate call that returns nothing.
 */
namespace NORLANIA.GUI.Services
{
    public interface INavigationService
    {
        void Navigate();
    }
}
