using System;
using System.Linq;
using System.Windows;
using NORLANIA.GUI.ViewModels;
using NORLANIA.GUI.Views;
using NORLANIA.Stores;

namespace NORLANIA.GUI.Services
{
    /// <summary>
    /// Shows a fresh TViewModel inside the service history window layout, and opens the service
    /// history window if it is not open yet. The modal store feeds the window's modal layer.
    /// </summary>
    public class LayoutServiceHistoryWindowNavigationService<TViewModel> : INavigationService where TViewModel : ViewModelBase
    {
        private readonly MaintenanceHistoryNavigationStore _serviceHistoryWindowNavigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly Func<TViewModel> _createViewModel;
        private readonly Func<TitlebarServiceHistoryWindowViewModel> _createTitlebarViewModel;
        private readonly Func<ToolbarServiceHistoryViewModel> _createToolbarViewModel;

        public LayoutServiceHistoryWindowNavigationService(MaintenanceHistoryNavigationStore serviceHistoryWindowNavigationStore,
            ModalNavigationStore modalNavigationStore, Func<TViewModel> createViewModel,
            Func<TitlebarServiceHistoryWindowViewModel> createTitlebarViewModel, Func<ToolbarServiceHistoryViewModel> createToolbarViewModel)
        {
            _serviceHistoryWindowNavigationStore = serviceHistoryWindowNavigationStore;
            _modalNavigationStore = modalNavigationStore;
            _createViewModel = createViewModel;
            _createTitlebarViewModel = createTitlebarViewModel;
            _createToolbarViewModel = createToolbarViewModel;
        }

        public void Navigate()
        {
            _serviceHistoryWindowNavigationStore.CurrentViewModel = new LayoutServiceHistoryWindowViewModel(_createTitlebarViewModel(),
                _createToolbarViewModel(), _createViewModel());

            if (!Application.Current.Windows.OfType<ServiceHistoryWindow>().Any())
            {
                ServiceHistoryWindowViewModel serviceHistoryWindowViewModel = new ServiceHistoryWindowViewModel(_serviceHistoryWindowNavigationStore, _modalNavigationStore);
                ServiceHistoryWindow serviceHistoryWindow = new ServiceHistoryWindow { DataContext = serviceHistoryWindowViewModel };
                serviceHistoryWindow.Closed += (sender, e) => serviceHistoryWindowViewModel.Dispose();
                serviceHistoryWindow.Show();
            }
        }
    }
}
