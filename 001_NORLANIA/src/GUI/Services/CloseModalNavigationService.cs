using NORLANIA.Stores;

namespace NORLANIA.GUI.Services
{
    /// <summary>
    /// Closes whatever modal view model is open.
    /// </summary>
    public class CloseModalNavigationService : INavigationService
    {
        private readonly ModalNavigationStore _modalNavigationStore;

        public CloseModalNavigationService(ModalNavigationStore modalNavigationStore)
        {
            _modalNavigationStore = modalNavigationStore;
        }

        public void Navigate()
        {
            _modalNavigationStore.Close();
        }
    }
}
