using System;
using System.Linq;
using System.Windows;
using NORLANIA.GUI.ViewModels;
using NORLANIA.GUI.Views;
using NORLANIA.Stores;

namespace NORLANIA.GUI.Services
{
    /// <summary>
    /// Shows a fresh TViewModel inside the settings window layout, and opens the settings window
    /// if it is not open yet.
    /// </summary>
    public class LayoutSettingsWindowNavigationService<TViewModel> : INavigationService where TViewModel : ViewModelBase
    {
        private readonly SettingsWindowNavigationStore _settingsWindowNavigationStore;
        private readonly Func<TViewModel> _createViewModel;
        private readonly Func<TitlebarSettingsWindowViewModel> _createTitlebarViewModel;
        private readonly Func<NavigationBarSettingsWindowViewModel> _createNavigationBarViewModel;

        public LayoutSettingsWindowNavigationService(SettingsWindowNavigationStore settingsWindowNavigationStore, Func<TViewModel> createViewModel,
            Func<TitlebarSettingsWindowViewModel> createTitlebarViewModel, Func<NavigationBarSettingsWindowViewModel> createNavigationBarViewModel)
        {
            _settingsWindowNavigationStore = settingsWindowNavigationStore;
            _createViewModel = createViewModel;
            _createTitlebarViewModel = createTitlebarViewModel;
            _createNavigationBarViewModel = createNavigationBarViewModel;
        }

        public void Navigate()
        {
            _settingsWindowNavigationStore.CurrentViewModel = new LayoutSettingsWindowViewModel(_createTitlebarViewModel(),
                _createNavigationBarViewModel(), _createViewModel());

            if (!Application.Current.Windows.OfType<SettingsWindow>().Any())
            {
                SettingsWindowViewModel settingsWindowViewModel = new SettingsWindowViewModel(_settingsWindowNavigationStore);
                SettingsWindow settingsWindow = new SettingsWindow { DataContext = settingsWindowViewModel };
                settingsWindow.Closed += (sender, e) => settingsWindowViewModel.Dispose();
                settingsWindow.Show();
            }
        }
    }
}
