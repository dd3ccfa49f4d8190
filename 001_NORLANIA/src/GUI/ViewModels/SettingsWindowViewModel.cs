/*
 * Exposes the settings window's current child view model and open state straight from a shared
 * WindowNavigationStore, with no state of its own. When the store reports a change, both
 * properties are re-raised so bindings read them again. Dispose detaches that handler.
 */
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
	public class SettingsWindowViewModel : ViewModelBase
	{
		public ViewModelBase CurrentSettingsWindowViewModel
		{
			get
			{
				return _settingsWindowNavigationStore.CurrentViewModel;
			}
		}

		public bool IsSettingsWindowOpen
		{
			get
			{
				return _settingsWindowNavigationStore.IsOpen;
			}
		}

		private readonly WindowNavigationStore _settingsWindowNavigationStore;

		public SettingsWindowViewModel(WindowNavigationStore settingsWindowNavigationStore)
		{
			_settingsWindowNavigationStore = settingsWindowNavigationStore;
			_settingsWindowNavigationStore.CurrentViewModelChanged += OnCurrentSettingsWindowViewModelChanged;
		}

		private void OnCurrentSettingsWindowViewModelChanged()
		{
			OnPropertyChanged(nameof(CurrentSettingsWindowViewModel));
			OnPropertyChanged(nameof(IsSettingsWindowOpen));
		}

		public override void Dispose()
		{
			_settingsWindowNavigationStore.CurrentViewModelChanged -= OnCurrentSettingsWindowViewModelChanged;
			base.Dispose();
		}
	}
}
