namespace NORLANIA.Server
{
    /// <summary>
    /// Every address is rebuilt from BaseUrl on each read. Changing BaseUrl moves all API calls and
    /// the update file paths together. ContextStore.load_settings sets it from the settings' server_url.
    /// </summary>
    public static class ApiEndpoints
    {
        public static string BaseUrl { get; set; }

        public static string Session => BaseUrl + "/api/v1/session";
        public static string FetchTestReport => BaseUrl + "/api/v1/fetch_test_report";
        public static string PutTestReport => BaseUrl + "/api/v1/put_test_report";
        public static string FetchUpdateReport => BaseUrl + "/api/v1/fetch_update_report";
        public static string PutUpdateReport => BaseUrl + "/api/v1/put_update_report";
        public static string DeviceInformation => BaseUrl + "/api/v1/device_information";
        public static string DeviceHistory => BaseUrl + "/api/v1/device_history";
        public static string AlterDeviceMaintenanceRecord => BaseUrl + "/api/v1/alter_record";
        public static string DeleteDeviceMaintenanceRecord => BaseUrl + "/api/v1/delete_record";

        public static string ServerFilePath =>  BaseUrl + "/public/update/v1/";
        /// <summary>
        /// Same folder as ServerFilePath plus the file name.
        /// </summary>
        public static string ReleasesFilePath => BaseUrl + "/public/update/v1/" + "releases.json";
    }
}
