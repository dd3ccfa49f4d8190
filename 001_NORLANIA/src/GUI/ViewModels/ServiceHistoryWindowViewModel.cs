/*
 * Hosts the service history window by exposing the current view model and the open state of two
 * navigation stores, one for the window and one for modals. Each store's CurrentViewModelChanged
 * event is turned into property change notifications for its view model and its open flag, so
 * bindings follow navigation. The handlers are attached in the constructor and detached in
 * Dispose.
 */
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class ServiceHistoryWindowViewModel : ViewModelBase
    {
        private readonly WindowNavigationStore _serviceHistoryWindowNavigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        public ViewModelBase CurrentServiceHistoryWindowViewModel
        {
            get { return _serviceHistoryWindowNavigationStore.CurrentViewModel; }
        }
        public ViewModelBase CurrentModalViewModel
        {
            get { return _modalNavigationStore.CurrentViewModel; }
        }
        public bool IsModalOpen
        {
            // Reads the modal store's IsServiceHistoryOpen flag rather than a general open state.
            get { return _modalNavigationStore.IsServiceHistoryOpen; }
        }
        public bool IsServiceHistoryWindowOpen
        {
            get { return _serviceHistoryWindowNavigationStore.IsOpen; }
        }

        public ServiceHistoryWindowViewModel(WindowNavigationStore serviceHistoryWindowNavigationStore, ModalNavigationStore modalNavigationStore)
        {
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;
            _modalNavigationStore = modalNavigationStore;
            _serviceHistoryWindowNavigationStore.CurrentViewModelChanged += OnCurrentSettingsWindowViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged += OnCurrentModalViewModelChanged;
            _modalNavigationStore = modalNavigationStore;
        }
        private void OnCurrentModalViewModelChanged()
        {
            // Both properties read the modal store, so both are raised together.
            OnPropertyChanged(nameof(CurrentModalViewModel));
            OnPropertyChanged(nameof(IsModalOpen));
        }

        private void OnCurrentSettingsWindowViewModelChanged()
        {
            // The window's view model and its open flag both come from the window navigation
            // store, so one event refreshes both.
            OnPropertyChanged(nameof(CurrentServiceHistoryWindowViewModel));
            OnPropertyChanged(nameof(IsServiceHistoryWindowOpen));
        }
        /// <summary>
        /// Detaching both handlers stops the stores from keeping this instance reachable through
        /// their events.
        /// </summary>
        public override void Dispose()
        {
            _serviceHistoryWindowNavigationStore.CurrentViewModelChanged -= OnCurrentSettingsWindowViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged -= OnCurrentModalViewModelChanged;
            base.Dispose();
        }
    }
}
