/*
 * Holds the child view models of the main window layout (title bar, navigation bar, Prilano
 * toolbar, content and status bar) and exposes a translated label for the active license level.
 * The label is recomputed from ContextStore settings on every read and re-announced whenever the
 * translation source changes. Dispose disposes every child and then detaches its own handler.
 */
using System.ComponentModel;
using System.Windows;
using NORLANIA.GUI.Services;
using NORLANIA.Stores;
using NORLANIA.Util;
using NORLANIA.license;

namespace NORLANIA.GUI.ViewModels
{
    public class LayoutViewModel : ViewModelBase
    {
        public TitlebarViewModel TitlebarViewModel
        { get; }

        public NavigationBarViewModel NavigationBarViewModel
        { get; }
        public PrilanoToolbarViewModel PrilanoToolbarViewModel
        { get; }

        public ViewModelBase ContentViewModel
        { get; }

        public StatusbarViewModel StatusbarViewModel
        { get; }

        private ContextStore _contextStore;
        /// <summary>
        /// Organization, Service and Developer each map to their own translation key. Any other
        /// level returns an empty string, so the label shows nothing.
        /// </summary>
        public string ActivatedLicenseText
        {
            get
            {
                if(_contextStore.Settings.active_license_level == LicenceLevel.Organization)
                {
                    return TranslationSource.Instance["xs053_organization"];
                }
                else if (_contextStore.Settings.active_license_level == LicenceLevel.Service)
                {
                    return TranslationSource.Instance["xs054_service_center"];
                }
                else if (_contextStore.Settings.active_license_level == LicenceLevel.Developer)
                {
                    return TranslationSource.Instance["xs055_development"];
                }

                return "";
            }
        }

        public LayoutViewModel(TitlebarViewModel titlebarViewModel, NavigationBarViewModel navigationBarViewModel, PrilanoToolbarViewModel prilanoToolbarViewModel, ViewModelBase contentViewModel, StatusbarViewModel statusbarViewModel)
        {
            TitlebarViewModel = titlebarViewModel;
            NavigationBarViewModel = navigationBarViewModel;
            PrilanoToolbarViewModel = prilanoToolbarViewModel;
            ContentViewModel = contentViewModel;
            StatusbarViewModel = statusbarViewModel;
            // The context store comes from the application's service manager instead of a
            // constructor parameter.
            _contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
            TranslationSource.Instance.PropertyChanged += OnCurrentTranslationSourceChanged;
        }

        private void OnCurrentTranslationSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ActivatedLicenseText));
        }

        /// <summary>
        /// The layout owns its children, so disposing it disposes all five of them before the
        /// translation handler is removed.
        /// </summary>
        public override void Dispose()
        {
            TitlebarViewModel.Dispose();
            NavigationBarViewModel.Dispose();
            PrilanoToolbarViewModel.Dispose();
            ContentViewModel.Dispose();
            StatusbarViewModel.Dispose();
            TranslationSource.Instance.PropertyChanged -= OnCurrentTranslationSourceChanged;
            base.Dispose();
        }
    }
}
