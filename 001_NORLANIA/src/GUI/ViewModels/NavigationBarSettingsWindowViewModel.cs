/*
 * Backs the settings navigation bar. Seven NavigateCommand objects each wrap one injected
 * navigation service. Seven Checked flags report which page type is the content of the window
 * store's current LayoutSettingsWindowViewModel. The constructor subscribes to the store's
 * CurrentViewModelChanged, each change re-raises all Checked flags, and Dispose removes the
 * handler. IsNavigationBarEnabled allows the bar only after the terms are accepted and, when the
 * license status is VALID, only after the license dialog has been confirmed.
 */
using System.Windows.Input;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class NavigationBarSettingsWindowViewModel : ViewModelBase
    {
        // Properties - Settings (Licenses)
        private WindowNavigationStore _windowStore;
        /// <summary>
        /// Source of accepted_terms and license_dialog_shown for IsNavigationBarEnabled.
        /// </summary>
        private readonly ContextStore _contextStore;

        public ICommand NavigateGeneralCommand { get; }
        public ICommand NavigateDirectoriesCommand { get; }
        public ICommand NavigateTermsOfServiceCommand { get; }
        public ICommand NavigateUpdateCommand { get; }
        public ICommand NavigateLicenseCommand { get; }
        public ICommand NavigateProfileCommand { get; }
        public ICommand NavigateOverviewSystemCommand { get; }
        /// <summary>
        /// These flags require the store's current view model to be a
        /// LayoutSettingsWindowViewModel; for any other type the as cast yields null and
        /// ContentViewModel can't be read. The is check also matches subclasses of each page type.
        /// </summary>
        public bool GeneralChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is GeneralViewModel;
        public bool DirectoriesChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is DirectoriesViewModel;
        public bool TermsOfServiceChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is TermsOfServiceViewModel;
        public bool UpdateChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is UpdateViewModel;
        public bool LicenceChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is LicenseViewModel;
        public bool ProfileChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is ProfileViewModel;
        public bool SystemChecked => (_windowStore.CurrentViewModel as LayoutSettingsWindowViewModel).ContentViewModel is OverviewSystemViewModel;


        // Properties - Settings
        public bool IsNavigationBarEnabled => _contextStore.Settings.accepted_terms && (NORLANIALicenseManager.Instance.LicenseStatus != LicenseStatus.VALID || NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID && _contextStore.Settings.license_dialog_shown);

        public NavigationBarSettingsWindowViewModel(INavigationService generalNavigationService, INavigationService directoriesNavigationService, INavigationService termsOfServiceNavigationService, INavigationService updateNavigationService, INavigationService licenseNavigationService, INavigationService profileNavigationService, INavigationService overviewSystemNavigationService, WindowNavigationStore window_store, ContextStore contextStore)
        {
            NavigateGeneralCommand = new NavigateCommand(generalNavigationService);
            NavigateDirectoriesCommand = new NavigateCommand(directoriesNavigationService);
            NavigateTermsOfServiceCommand = new NavigateCommand(termsOfServiceNavigationService);
            NavigateUpdateCommand = new NavigateCommand(updateNavigationService);
            NavigateLicenseCommand = new NavigateCommand(licenseNavigationService);
            NavigateProfileCommand = new NavigateCommand(profileNavigationService);
            NavigateOverviewSystemCommand = new NavigateCommand(overviewSystemNavigationService);
            _windowStore = window_store;
            _contextStore = contextStore;

            // The store keeps a reference to this view model through this handler until Dispose
            // removes it.
            _windowStore.CurrentViewModelChanged += _windowStore_CurrentViewModelChanged;
        }

        private void _windowStore_CurrentViewModelChanged()
        {
            // All seven are raised because a single page change can turn one flag off and another
            // on.
            OnPropertyChanged("GeneralChecked");
            OnPropertyChanged("DirectoriesChecked");
            OnPropertyChanged("TermsOfServiceChecked");
            OnPropertyChanged("UpdateChecked");
            OnPropertyChanged("LicenceChecked");
            OnPropertyChanged("ProfileChecked");
            OnPropertyChanged("SystemChecked");
        }

        public override void Dispose()
        {
            // Must run when the bar is discarded; otherwise later page changes in the store would
            // still call into this disposed instance.
            _windowStore.CurrentViewModelChanged -= _windowStore_CurrentViewModelChanged;

            base.Dispose();
        }
    }
}
