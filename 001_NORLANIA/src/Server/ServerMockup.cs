/*
 * Implements IServer locally with no network access. Push, upload, access and append calls do
 * nothing. Lookups return newly constructed objects or empty lists, deletes report false, and
 * report_get returns the JSON of a newly constructed TestReportFile.
 */
using NORLANIA.Server.Models;
using System.Collections.Generic;

namespace NORLANIA.Server
{
    public class ServerMockup : IServer
    {
        public Credentials register_client()
        {
            // The credentials come back with null uuid and secret, and ServerRegisterClient writes
            // these into settings.
            return new Credentials();
        }

        public void client_access(string client_uuid, int access_level) 
        { }

        public void device_push_client(DevicePush device)
        { }

        public void device_maintenance_push(MaintenancePush maintenance)
        { }

        public void upload_test_report(ReportUpload upload)
        { }

        public void upload_update_report(ReportUpload upload)
        { }

        public string report_get(string identifier)
        {
            FileHandling.TestReportFile report = new FileHandling.TestReportFile();
            return report.to_json_string();
        }

        public DeviceRecord device_get(string serial)
        {
            // Every field keeps its default, so callers read 0 for each date and null for
            // maintenance.
            return new DeviceRecord();
        }

        public ClientInfo get_client_info(string client_uuid)
        {
            return new ClientInfo();
        }

        public List<ClientInfo> get_client_info_list(int access_level, int max_results = 0)
        {
            return new List<ClientInfo>();
        }

        public List<ReportInfo> report_list_get(string serial)
        {
            return new List<ReportInfo>();
        }

        public void client_append(Client client)
        { }

        public bool report_delete_entry(string report_id)
        {
            return false;
        }

        /// <summary>
        /// Returning false makes delete callbacks such as ServerMaintenanceDeleteEntry's receive
        /// false.
        /// </summary>
        public bool maintenance_delete_entry(int maintenence_id)
        {
            return false;
        }
    }
}
