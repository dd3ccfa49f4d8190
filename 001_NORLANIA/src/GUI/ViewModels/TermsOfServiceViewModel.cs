/*
 * Shows the terms text and records acceptance or decline in the shared settings. The constructor
 * calls CacheTermsOfService, which reads data\agreement.txt into a static field, and then copies
 * that text. Each new instance therefore reads the file again. Declining clears the flag, closes
 * the settings navigation store and closes every window except the main one. Accepting sets the
 * flag, then either opens the license page or closes windows in the same way.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using NORLANIA.Stores;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
	public class TermsOfServiceViewModel : ViewModelBase
	{
		public string TermsOfServiceText { get; private set; }

		public bool AreTermsNotAccepted
		{
			get
			{
				return !_contextStore.Settings.accepted_terms;
			}
		}

		public ICommand DeclineCommand { get; }
		public ICommand AcceptCommand { get; }

		private readonly WindowNavigationStore _settingsWindowNavigationStore;
		private ContextStore _contextStore;

		private static string TermsOfServiceTextGlobal;

		private INavigationService _licenseNavigationService;

		public TermsOfServiceViewModel(WindowNavigationStore settingsWindowNavigationStore, ContextStore contextStore, INavigationService licenseNavigationService)
		{
			CacheTermsOfService();

			_licenseNavigationService = licenseNavigationService;
			_settingsWindowNavigationStore = settingsWindowNavigationStore;
			_contextStore = contextStore;
			TermsOfServiceText = TermsOfServiceTextGlobal;
			DeclineCommand = new ProxyCommand(ButtonDeclineClick);
			AcceptCommand = new ProxyCommand(ButtonAcceptClick);
			_contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
		}

		private void _contextStore_CurrentSettingsChanged()
		{
			OnPropertyChanged(nameof(AreTermsNotAccepted));
		}

		public override void Dispose()
		{
			_contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
			base.Dispose();
		}

		public static void CacheTermsOfService()
		{
			// The relative path resolves against the process working directory. If
			// File.ReadAllText throws, the exception reaches the constructor.
			TermsOfServiceTextGlobal = File.ReadAllText("data\\agreement.txt");
		}

		private void ButtonDeclineClick(object sender)
		{
			_contextStore.Settings.accepted_terms = false;

			_settingsWindowNavigationStore.Close();

			foreach (Window window in Application.Current.Windows)
			{
				if (window != Application.Current.MainWindow)
					window.Close();
			}
		}

		private void ButtonAcceptClick(object sender)
		{
			_contextStore.Settings.accepted_terms = true;

			// The license page opens only when the license is VALID and license_dialog_shown is
			// false. Otherwise accepting just closes the windows.
			if (NORLANIALicenseManager.Instance.LicenseStatus == LicenseStatus.VALID
			    && !_contextStore.Settings.license_dialog_shown)
			{
				_licenseNavigationService.Navigate();
			}
			else
			{
				_settingsWindowNavigationStore.Close();

				foreach (Window window in Application.Current.Windows)
				{
					if (window != Application.Current.MainWindow)
						window.Close();
				}
			}
		}
	}
}
