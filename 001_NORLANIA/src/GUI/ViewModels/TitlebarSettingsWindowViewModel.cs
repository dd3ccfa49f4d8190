/*
 * Gives the settings window title bar a close command. The command closes the settings navigation
 * store and then every application window except the main one, the same sequence the terms page
 * uses.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class TitlebarSettingsWindowViewModel : ViewModelBase
    {
        public ICommand CloseWindowCommand { get; }

        private readonly WindowNavigationStore _settingsWindowNavigationStore;

        public TitlebarSettingsWindowViewModel(WindowNavigationStore settingsWindowNavigationStore)
        {
            _settingsWindowNavigationStore = settingsWindowNavigationStore;

            CloseWindowCommand = new ProxyCommand(CloseWindowCommandCallback);
        }

        public override void Dispose()
        {
			base.Dispose();
        }

        public void CloseWindowCommandCallback(object parameter)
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
