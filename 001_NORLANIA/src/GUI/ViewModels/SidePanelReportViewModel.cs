/*
 * Report summary panel whose date and pass/fail text are set once in the constructor. Its open
 * command only shows a message box and writes to the console, and refresh_content has no body.
 */
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class SidePanelReportViewModel : ViewModelBase
    {



        public ICommand OpenReportCommand { get; }

        public string ReportDate { get; set; }

        public string ReportState { get; set; }

        public SidePanelReportViewModel()
        {
            OpenReportCommand = new ProxyCommand(OpenReportCommandCallback);

            ReportDate = "30.07.2024";
            ReportState = "PASS";
        }

        public void OpenReportCommandCallback(object parameter)
        {
            // MessageBox.Show is modal, so the console line is written only after the box is
            // closed.
            MessageBox.Show("Open Report clicked");
            Console.WriteLine("Open Report clicked");
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        internal void refresh_content()
        {
        }

        
    }
}
