using System;
using System.Linq;
using System.Windows;
using System.Net.NetworkInformation;

namespace updater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e) {
            // Passing "quiet" anywhere in the arguments hides the failure dialog, so errors are
            // then swallowed without notice.
            bool show_error_messages = !e.Args.Contains("quiet");
            try {
                new FirmwareUpdater().do_work(e);
            }
            catch(Exception ex) {
                if(show_error_messages) {
                    MessageBox.Show("Could not automatically check for update" + ":\r\n" + ex.Message,
                        "Update Check Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally {
                // The exit code is always 0, whether the check succeeded, failed or stopped early.
                Environment.Exit(0); // finish updater
            }
        }
    }
}
