/*
 * Keeps two report folders editable, shown and synchronized with the stored user settings. It also
 * offers commands to pick each folder, open it or the settings folder in the file explorer, and
 * reset each folder to a default held by the ContextStore. Both path setters check the folder
 * before accepting it. Each accepted value is written to the view model's own field and to
 * `_contextStore.Settings` in the same step, so the two copies stay equal after every successful
 * set.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.IO;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class DirectoriesViewModel : ViewModelBase
    {
        private ContextStore _contextStore;
        private string _testReportPath;
        private string _updateReportPath;

        public ICommand SelectTestReportPathCommand { get; }
        public ICommand SelectUpdateReportPathCommand { get; }
        public ICommand OpenExplorerTestReportPathCommand { get; }
        public ICommand OpenExplorerUpdateReportPathCommand { get; }
        public ICommand OpenExplorerUserSettingsPathCommand { get; }
        public ICommand DefaultTestReportPathCommand { get; }
        public ICommand DefaultUpdateReportPathCommand { get; }

        /// <summary>
        /// A value is accepted only when IsValidPath passes. A null, empty or missing folder is
        /// silently ignored: the old path stays and no notification is raised.
        /// </summary>
        public string TestReportPath
        {
            get => _testReportPath;
            set
            {
                if (IsValidPath(value))
                {
                    _testReportPath = value;
                    _contextStore.Settings.inSettingsStoredTestReportPath = value;
                    // Passing null raises PropertyChanged with no property name, which WPF
                    // bindings treat as "every property may have changed".
                    OnPropertyChanged(null);
                }
            }
        }

        public string UpdateReportPath
        {
            get => _updateReportPath;
            set
            {
                if (IsValidPath(value))
                {
                    _updateReportPath = value;
                    _contextStore.Settings.inSettingsStoredUpdateReportPath = value;
                    OnPropertyChanged(null);
                }
            }
        }

        public string SettingsPath => _contextStore.user_base_path;

        public DirectoriesViewModel(ContextStore contextStore)
        {
            _contextStore = contextStore;
            // These go through the validating setters. If the stored folder no longer exists, the
            // backing field stays null until the user picks or resets a folder.
            TestReportPath = _contextStore.Settings.inSettingsStoredTestReportPath;
            UpdateReportPath = _contextStore.Settings.inSettingsStoredUpdateReportPath;

            SelectTestReportPathCommand = new SelectFolderCommand(
                path => { TestReportPath = path; },
                () => TestReportPath);

            SelectUpdateReportPathCommand = new SelectFolderCommand(
                path => { UpdateReportPath = path; },
                () => UpdateReportPath);

            // Initialize Open Explorer Commands
            OpenExplorerTestReportPathCommand = new ProxyCommand(p => new OpenExplorerAtPathCommand(TestReportPath).Execute(p));
            // The ProxyCommand builds the explorer command when it runs, so it opens whatever
            // TestReportPath or UpdateReportPath holds at that moment. The settings-path command
            // below captures SettingsPath once, at construction.
            OpenExplorerUpdateReportPathCommand = new ProxyCommand(p => new OpenExplorerAtPathCommand(UpdateReportPath).Execute(p));
            OpenExplorerUserSettingsPathCommand = new OpenExplorerAtPathCommand(SettingsPath);

            // Initialize Default Path Commands
            DefaultTestReportPathCommand = new ProxyCommand(SetTestReportPathToDefault);
            DefaultUpdateReportPathCommand = new ProxyCommand(SetUpdateReportPathToDefault);
        }

        private void SetTestReportPathToDefault(object parameter)
        {
            TestReportPath = _contextStore.test_report_path;
            // The setting is written directly as well. It therefore takes the default even when
            // the setter above rejected it because the default folder does not exist.
            _contextStore.Settings.inSettingsStoredTestReportPath = _contextStore.test_report_path;
        }

        private void SetUpdateReportPathToDefault(object parameter)
        {
            UpdateReportPath = _contextStore.update_report_path;
            _contextStore.Settings.inSettingsStoredUpdateReportPath = _contextStore.update_report_path;
        }

        private bool IsValidPath(string path)
        {
            // Directory.Exists is false for files and for folders that do not exist, so only
            // existing directories pass.
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
