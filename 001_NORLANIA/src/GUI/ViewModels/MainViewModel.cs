/*
 * Acts as the root view model: it surfaces the current view model of one page navigation store,
 * one modal store and two window stores, plus the open flags of the modal and window stores. Each
 * getter reads its store live. The view learns of changes because each store's
 * CurrentViewModelChanged event re-raises the matching property names.
 */
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        #region fields
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly WindowNavigationStore _settingsWindowNavigationStore;
        private readonly WindowNavigationStore _serviceHistoryWindowNavigationStore;

        #endregion
        #region properties
        /// <summary>
        /// These hold no copies; every read goes to the store, so the notification handlers below
        /// only need to announce the names.
        /// </summary>
        public ViewModelBase CurrentViewModel => _navigationStore.CurrentViewModel;
        public ViewModelBase CurrentModalViewModel => _modalNavigationStore.CurrentViewModel;
        public ViewModelBase CurrentSettingsWindowViewModel => _settingsWindowNavigationStore.CurrentViewModel;
        public ViewModelBase CurrentServiceHistoryWindowViewModel => _serviceHistoryWindowNavigationStore.CurrentViewModel;
        
        public bool IsModalOpen => _modalNavigationStore.IsOpen;
        public bool IsSettingsWindowOpen => _settingsWindowNavigationStore.IsOpen;
        public bool IsServiceHistoryWindowOpen => _serviceHistoryWindowNavigationStore.IsOpen;
        #endregion

        public MainViewModel(NavigationStore navigationStore,
            ModalNavigationStore modalNavigationStore,
            WindowNavigationStore settingsWindowNavigationStore,
            WindowNavigationStore serviceHistoryWindowNavigationStore)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _settingsWindowNavigationStore = settingsWindowNavigationStore;
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;
            // One handler per store, so a change in one store re-announces only that store's
            // properties.
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged += OnCurrentModalViewModelChanged;
            _settingsWindowNavigationStore.CurrentViewModelChanged += OnCurrentSettingsWindowViewModelChanged;
            _serviceHistoryWindowNavigationStore.CurrentViewModelChanged += OnCurrentServiceHistoryWindowViewModelChanged;
        }

        private void OnCurrentViewModelChanged()
        {
            OnPropertyChanged(nameof(CurrentViewModel));
        }

        /// <summary>
        /// IsModalOpen is announced together with the view model, because it is also read from the
        /// modal store and the view may read both.
        /// </summary>
        private void OnCurrentModalViewModelChanged()
        {
            OnPropertyChanged(nameof(CurrentModalViewModel));
            OnPropertyChanged(nameof(IsModalOpen));
        }

        private void OnCurrentSettingsWindowViewModelChanged()
        {
            OnPropertyChanged(nameof(CurrentSettingsWindowViewModel));
            OnPropertyChanged(nameof(IsSettingsWindowOpen));
        }

        private void OnCurrentServiceHistoryWindowViewModelChanged()
        {
            OnPropertyChanged(nameof(CurrentServiceHistoryWindowViewModel));
            OnPropertyChanged(nameof(IsServiceHistoryWindowOpen));
        }
    }
}
