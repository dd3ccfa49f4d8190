/*
 * Starts an external updater program if its file is found, passing "quiet" for silent checks. When
 * the file is missing and the check is not quiet, it shows an error dialog.
 * check_for_update_delayed runs a quiet check on a new thread three seconds later, but only when
 * automatic update checks are on in settings.
 */
using NORLANIA.Stores;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace NORLANIA.Util
{
    public class FirmwareUpdate
    {
        public static void check_for_update(bool quiet)
        {
            // A relative path, resolved against the process's current directory, pointing one
            // level above it.
            string executable = "..\\updater.exe";

            if (File.Exists(executable))
            {
                if (quiet)
                {
                    Process.Start(executable, "quiet");
                }
                else
                {
                    Process.Start(executable);
                }
            } else if (!quiet && MessageBox.Show(
                TranslationSource.Instance["xs048_update_error"],
                TranslationSource.Instance["xg073_failed_update_check"],
                MessageBoxButton.YesNo,
                MessageBoxImage.Error
                ) == MessageBoxResult.Yes)
            {
                // This second message appears only when the user answers Yes to the first, and a
                // quiet check shows neither.
                MessageBox.Show(
                    TranslationSource.Instance["xs049_update_error2"],
                    TranslationSource.Instance["xg073_failed_update_check"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        public static void check_for_update_delayed()
        {
            if (App.ServiceManager.RequestServiceOfType<ContextStore>().Settings.automatic_update_check_active)
            {
                new Thread(() => {
                    Thread.Sleep(3000);
                    check_for_update(true);
                }).Start();
            }
        }
    }
}
