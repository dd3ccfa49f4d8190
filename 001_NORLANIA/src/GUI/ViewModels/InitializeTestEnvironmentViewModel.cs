/*
 * Backs the environment-initialization view with no state, commands or subscriptions, so Dispose
 * only defers to the base.
 */
namespace NORLANIA.GUI.ViewModels
{
    public class InitializeTestEnvironmentViewModel : ViewModelBase
    {
        public InitializeTestEnvironmentViewModel()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
