using System;

namespace updater
{
    /// <summary>
    /// Entry point that initializes and runs the App class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs an STA thread. InitializeComponent loads the App.xaml resources before Run.
        /// </summary>
        [STAThread]
        public static void Main() {
            initialize_application();
        }

        /// <summary>
        /// call it from static main
        /// </summary>
        public static void initialize_application() {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
