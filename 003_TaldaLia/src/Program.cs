/*
 * Runs Setup.Init for folders, configuration and limit sets, then shows a message pointing to the
 * main software and exits with code 0.
 */
using System;
using System.Windows.Forms;
namespace TaldaLia
{
    class Program
    {
        /// <summary>
        /// Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Setup.Init();

            System.Windows.MessageBox.Show("Please run update through main software.");

            Environment.Exit(0);
        }
    }
}
