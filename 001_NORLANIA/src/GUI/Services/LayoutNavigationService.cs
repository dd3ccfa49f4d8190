using System;
using NORLANIA.GUI.ViewModels;
using NORLANIA.Stores;

namespace NORLANIA.GUI.Services
{
    /// <summary>
    /// Shows a fresh TViewModel inside the main layout. The factories run only in Navigate, never
    /// in the constructor.
    /// </summary>
    public class LayoutNavigationService<TViewModel> : INavigationService where TViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly Func<TViewModel> _createViewModel;
        private readonly Func<TitlebarViewModel> _createTitlebarViewModel;
        private readonly Func<NavigationBarViewModel> _createNavigationBarViewModel;
        private readonly Func<PrilanoToolbarViewModel> _createPrilanoToolbarViewModel;
        private readonly Func<StatusbarViewModel> _createStatusbarViewModel;

        public LayoutNavigationService(NavigationStore navigationStore, Func<TViewModel> createViewModel,
            Func<TitlebarViewModel> createTitlebarViewModel, Func<NavigationBarViewModel> createNavigationBarViewModel,
            Func<PrilanoToolbarViewModel> createPrilanoToolbarViewModel, Func<StatusbarViewModel> createStatusbarViewModel)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
            _createTitlebarViewModel = createTitlebarViewModel;
            _createNavigationBarViewModel = createNavigationBarViewModel;
            _createPrilanoToolbarViewModel = createPrilanoToolbarViewModel;
            _createStatusbarViewModel = createStatusbarViewModel;
        }

        public void Navigate()
        {
            _navigationStore.CurrentViewModel = new LayoutViewModel(_createTitlebarViewModel(), _createNavigationBarViewModel(),
                _createPrilanoToolbarViewModel(), _createViewModel(), _createStatusbarViewModel());
        }
    }
}
