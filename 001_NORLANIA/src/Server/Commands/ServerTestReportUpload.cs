/*
 * Server command that uploads one report file. The constructor overload used decides whether it is
 * a test report or an update report, and both are wrapped in a ReportUpload. Execute sends it to
 * the matching upload method on ServerManager's handler, and any exception reaches the caller.
 */
using NORLANIA.FileHandling;
using System;


namespace NORLANIA.Server.Commands
{
    public class ServerTestReportUpload : ServerCommandBase
    {
        private ReportUpload report;
        /// <summary>
        /// Set only by the constructors: true for a TestReportFile, false for an UpdateReportFile.
        /// </summary>
        private bool is_test_report;
        public ServerTestReportUpload(TestReportFile trf)
        {
            report = new ReportUpload(trf);
            is_test_report = true;
        }


        public ServerTestReportUpload(UpdateReportFile urf)
        {
            report = new ReportUpload(urf);
            is_test_report = false;
        }
        public override void Execute() //NOSONAR
        {
            try
            {
                ExecuteException();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        private void ExecuteException()
        {
            // The flag chosen at construction selects which handler method receives the same
            // ReportUpload.
            if (is_test_report)
            {
                ServerManager.Instance.Handler.upload_test_report(report);
            }
            else
            {
                ServerManager.Instance.Handler.upload_update_report(report);
            }
        }
    }
}
