/*
 * Composes the settings window from a title bar, a navigation bar and one content page, all passed
 * in ready-made, and disposes all three when it is disposed.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class LayoutSettingsWindowViewModel : ViewModelBase
    {

        public TitlebarSettingsWindowViewModel TitlebarViewModel { get; }
        public NavigationBarSettingsWindowViewModel NavigationBarViewModel { get; }
        public ViewModelBase ContentViewModel { get; }

        /// <summary>
        /// Exact type comparison, so a subclass of DirectoriesViewModel would not count, unlike the
        /// is checks in the navigation bar.
        /// </summary>
        public bool IsDirectoriesOpen => ContentViewModel.GetType() == typeof(DirectoriesViewModel);

        public LayoutSettingsWindowViewModel(TitlebarSettingsWindowViewModel titlebarViewModel, NavigationBarSettingsWindowViewModel navigationBarViewModel, ViewModelBase contentViewModel)
        {
            TitlebarViewModel = titlebarViewModel;
            NavigationBarViewModel = navigationBarViewModel;
            ContentViewModel = contentViewModel;
        }

        public override void Dispose()
        {
            TitlebarViewModel.Dispose();
            NavigationBarViewModel.Dispose();
            ContentViewModel.Dispose();

            base.Dispose();
        }
    }
}
