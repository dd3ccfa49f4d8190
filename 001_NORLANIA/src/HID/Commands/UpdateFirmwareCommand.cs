/*
 * Drives a full firmware update of a connected device. It connects, reads a device-info block,
 * rejects a low battery, optionally erases the SPI flash, then picks the family-specific update by
 * hardware version and runs it. After the update it writes a report as JSON and PDF, starts an
 * upload of the report and may open the PDF. The upload runs in an async void method, so Execute
 * returns without waiting for it and upload errors never reach Execute's caller.
 */
using NORLANIA.FileHandling;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;

namespace NORLANIA.HID.Commands
{
    public class UpdateFirmwareCommand : ProtocolCommandBase
    {
        readonly Prilano2 _barry = null;
        readonly UserProfileData _userProfileData = null;
        readonly ContextStore _contextStore;
        readonly bool _deleteSPIFlash = false;

        /// <summary>
        /// Not readonly because Execute fills in a default zip path when none was given, and that
        /// default then stays for later calls.
        /// </summary>
        string _update_file_path = null; 
       
        readonly System.Action _callbac = null;

        public UpdateFirmwareCommand(Prilano2 barry, ContextStore contextStore, bool deleteSPIFlash = false, string update_file_path = null, Action callback = null)
        {
            _barry = barry;
            _contextStore = contextStore;
            _userProfileData = contextStore.Settings.user_profile;

            _deleteSPIFlash = deleteSPIFlash;

            _update_file_path = update_file_path;

            _callbac = callback;
        }

        /// <summary>
        /// With a callback, every exception in this block, including the battery and hardware checks,
        /// goes only to the callback and is not rethrown. Without one, it reaches the caller.
        /// </summary>
        public override void Execute()
        {
           try {
                new CommandGroup(new ConnectToBeaconCommand(_barry)).Execute();
                ReadDeviceInfoCommand rdi = new ReadDeviceInfoCommand();
                rdi.Execute();

                byte[] device_info = rdi.Result;
                // These are fixed offsets in the device-info reply: byte 4 holds the hardware
                // version and byte 34 the battery level. A reply shorter than 35 bytes throws an
                // IndexOutOfRangeException.
                var hwindex = device_info[2];
                var accessLevel = device_info[3];
                var hardwareVersion = device_info[4];
                var battery_level = device_info[34];

                // This check comes before the optional erase and any firmware write, so a level of
                // 29 or less stops the update before either runs.
                if (battery_level < 30) {
                    throw new System.Exception("Battery level too low. Replace Batteries first."); ;
                }

                if (_deleteSPIFlash) {
                    new AccessWithMaintenanceRightsCommand().Execute();
                    new DeleteSPIFlashCommand().Execute();
                }

                _barry.MaintenanceMode = false;
                _barry.SyncProblem = false;

                var password = "<zip-password>"; 

                // Hardware versions up to 6 are rejected, 7 and 8 each select their own update
                // class and default zip, and any higher version is rejected as unknown.
                if (hardwareVersion < 5) { 
                    throw new System.Exception("This device is too old. Do not use. Its a prototype.");
                }
                else if (hardwareVersion == 5) {
                    throw new System.Exception("This device is too old. Do not use. Its a prototype.");
                } else if(hardwareVersion == 6) {
                    throw new System.Exception("This device is too old. Do not use. Its a prototype.");
                }
                else if (hardwareVersion == 7) { //Barry Firmware B
                    // The default path in the program base folder is used only when no file was
                    // passed in.
                    if (_update_file_path == null) {
                        _update_file_path = System.IO.Path.Combine(_contextStore.program_base_path,"syvalix_b_v4_020.zip");
                    }

                    new UpdateFirmwareBarryB(_barry, _update_file_path, password).Execute();
                } else if (hardwareVersion == 8) { //Barry Firmware S
                    if (_update_file_path == null) {
                        _update_file_path = System.IO.Path.Combine(_contextStore.program_base_path, "syvalix_s_v4_020.zip");
                    }

                    new UpdateFirmwareBarryS(_barry, _update_file_path, password).Execute();
                } else {
                    throw new System.Exception("This device is newer than this version of the software can handle.");
                }

                System.Console.WriteLine("update done.");

                // The report is written only after the update returns, and the JSON and PDF share
                // one base path from get_default_path.
                var update_report = new UpdateReportFile(_userProfileData, _barry);

                string path_without_extension = update_report.get_default_path();

                update_report.to_json(path_without_extension + ".json");
                update_report.to_pdf(path_without_extension + ".pdf");

                // Not awaited: the upload starts here and may still be running when Execute
                // returns.
                TryUpdateToServer(path_without_extension + ".json", update_report.to_json_string());

                if (_contextStore.Settings.auto_open_update_report)
                {
                    try
                    {
                        // If the PDF cannot be opened, a message with its full path is shown and
                        // the update still counts as done.
                        Process.Start(path_without_extension + ".pdf");
                    }
                    catch (System.Exception) {
                        MessageBox.Show(TranslationSource.Instance["xd012_firmware_error2"] +  "\r\n\r\nFull Path:\r\n" + path_without_extension + ".pdf", TranslationSource.Instance["xg070_error"], MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }

            }
            catch when (_callbac != null)
            {
                _callbac.Invoke();
            }
        }

        private async void TryUpdateToServer(string filePath, string json_content) 
        {
            // Nothing is uploaded while the server setting is off, and the local JSON then stays
            // where it was written.
            if(_contextStore.Settings.server_active == false) 
                return;

            JObject json_obj_without_user_data = JObject.Parse(json_content);
            // The upload uses a JObject parsed from the report string and passed through
            // ReportJObjHelper.RemoveUserData, not the file on disk.
            json_obj_without_user_data = ReportJObjHelper.RemoveUserData(json_obj_without_user_data);

            try
            {
                var response = new EmptyResponse();

                // A license level of 100 or more sends the request with true, and any lower level
                // sends it with false; the request is otherwise the same.
                if ((uint)NORLANIALicenseManager.Instance.ActiveLicense.Level >= 100u)
                {
                    response = await new PutUpdateReportRequest(json_obj_without_user_data, UtcDateTime.NowUnixMilliseconds()).SendAsync(true);
                }
                else {
                    response = await new PutUpdateReportRequest(json_obj_without_user_data, UtcDateTime.NowUnixMilliseconds()).SendAsync(false);
                }

                // Only an OK status hands the JSON path to FileMoverService with the "uploaded"
                // subfolder; other statuses leave the file alone, and exceptions are only logged.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    FileMoverService.MoveFileToSubfolder(filePath, filePath, "uploaded");
                }
            }
            catch(Exception e) 
            {
                System.Console.WriteLine(e.ToString());
            }
        }
    }
}
