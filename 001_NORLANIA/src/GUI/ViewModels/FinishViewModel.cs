/*
 * Lets the operator open the finish step's generated PDF test report, or browse the report folder.
 * A successful open marks the active step with a check icon and the FlatNephritis brush. A failure
 * shows a translated error that includes the full path.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using NORLANIA.FunctionTest;
using NORLANIA.GUI.Commands;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
    public class FinishViewModel : ViewModelBase
    {
        /// <summary>
        /// Valid only while the active step is a FinishTestStep, since the cast throws otherwise;
        /// ".pdf" is appended to the stored path.
        /// </summary>
        private string testReportPath => ((FinishTestStep)_testStepStore.ActiveTestStep).GeneratedTestReportPDFPath + ".pdf";

        private TestStepStore _testStepStore;
        private readonly ContextStore _contextStore;

        public ICommand OpenTestReportCommand { get; }
        public ICommand OpenExplorerTestReportPathCommand { get; }

        public FinishViewModel(TestStepStore testStepStore, ContextStore contextStore)
        {
            _testStepStore = testStepStore;
            _contextStore = contextStore;

            OpenTestReportCommand = new ProxyCommand(OpenTestReportCommandCallback);
            // The folder is read from the settings once, at construction; later settings changes
            // do not reach this command.
            OpenExplorerTestReportPathCommand = new OpenExplorerAtPathCommand(_contextStore.Settings.inSettingsStoredTestReportPath);
        }

        private void OpenTestReportCommandCallback(object parameter)
        {
            try
            {
                System.Diagnostics.Process.Start(testReportPath);
                _testStepStore.ActiveTestStep.Icon = "check_circle";
                // The as cast gives null if the resource is missing or is not a SolidColorBrush.
                _testStepStore.ActiveTestStep.IconColor = Application.Current.Resources["FlatNephritis"] as System.Windows.Media.SolidColorBrush;
            }
            catch (Exception)
            {
                MessageBox.Show(TranslationSource.Instance["xf294_finish_error"] + "\r\n\r\nFull Path:\r\n" + testReportPath, TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
