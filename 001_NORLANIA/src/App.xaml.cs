using System;
using System.Windows;

namespace NORLANIA
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            //Only prevent opening Prilano Software if old software is used, since maintenance software uses same .exe name
            if (System.Diagnostics.Process.GetProcessesByName("TaldaLia").Length >= 1)
            {
                // Another process named TaldaLia stops startup: the message is shown and
                // Main returns.
                System.Windows.MessageBox.Show(Util.TranslationSource.Instance["xm001_older_sw_running_error"], Util.TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Check for other instances of maintenance software running in background to prevent multiple instances
            FileHandling.UniqueApplicationInstance check_unique_instance = new FileHandling.UniqueApplicationInstance("PrilanoMaintenanceSoftwareNORLANIAUniqueinstance", "Prilano Maintenance Software 2");
            // WPF starts only when this check returns true; otherwise Main returns.
            if (check_unique_instance.CheckAndHandleUniqueApplicationInstance())
            {
                App app = new App();
                // Loads the App.xaml resources before Run, since App is built by hand here.
                app.InitializeComponent();
                app.Run();
            }
        }
    }
}
