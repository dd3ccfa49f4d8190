/*
 * Declares the calls a client makes against locally running server software. They cover
 * registering clients, setting and reading their access, pushing device and maintenance data, and
 * uploading, listing, fetching and deleting reports.
 */
using System.Collections.Generic;
using NORLANIA.Server.Models;

namespace NORLANIA.Server
{
    /// <summary>
    /// Interface for interaction with server software (running locally).
    /// </summary>
    public interface IServer
    {
        void device_push_client(DevicePush device);

        DeviceRecord device_get(string serial);

        bool maintenance_delete_entry(int maintenance_id);

        /// <summary>
        /// Reports are deleted by a string identifier, while maintenance entries use an int id.
        /// </summary>
        bool report_delete_entry(string report_id);

        Credentials register_client();

        void client_access(string client_uuid, int access_level);

        ClientInfo get_client_info(string client_uuid);

        /// <summary>
        /// Callers that omit max_results pass 0; what 0 means is up to the implementation.
        /// </summary>
        List<ClientInfo> get_client_info_list(int access_level, int max_results = 0);

        void client_append(Client client);

        void device_maintenance_push(MaintenancePush maintenance);

        void upload_test_report(ReportUpload upload);

        void upload_update_report(ReportUpload upload);

        List<ReportInfo> report_list_get(string seirial);

        string report_get(string identifier);
    }
}
