/*
 * Updates the other device family from a password-protected zip, in a fixed order. The app and BLE
 * images are written first, each followed by a wait for advertisement and a reconnect. Then come
 * the GUI version from meta.json, the font and table resources, every image resource, the text
 * resource, the voice version and the voice resource, and finally a restart. Image resources are
 * found by listing the zip and keeping the names that start with "image" and end with ".bneres".
 * The GUI and voice versions both come from the same parsed meta.json.
 */
using NORLANIA.FileHandling;
using NORLANIA.Models;
using SYVALIX_Updater_BLE.ResourceFiles;
using NORLANIA.Stores;
using Newtonsoft.Json.Linq;
using System;

using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NORLANIA.HID.Commands
{
    public class UpdateFirmwareBarryS : ProtocolCommandBase
    {
        readonly Prilano2 _barry = null;
        readonly string _zip_file_path = null;
        readonly string _password = null;

        readonly ContextStore _contextStore;

        public UpdateFirmwareBarryS(Prilano2 barry, string zip_file_path, string password)
        {
            _barry = barry;
            _zip_file_path = zip_file_path;
            _password = password;

            _contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
        }

        public override void Execute()
        {
            var password = _password;

            var zip_file_handler = new ZipFileHandler(_zip_file_path, password);

            //app
            var reader_APP = new ResourceFileReader(zip_file_handler.GetFileContent("app.bup"));
            var commandGroup = new CommandGroup();
            commandGroup.Add(new WriteStreamCommand(_barry, reader_APP.getFullCommand(), reader_APP.stream)).
                Add(new WaitForAdvertisementCommand(_barry.Mac)).
                Add(new ReConnectCommand(_barry)).Execute();

            //ble
            var reader_BLE = new ResourceFileReader(zip_file_handler.GetFileContent("ble.bup"));
            commandGroup = new CommandGroup();
            commandGroup.Add(new WriteStreamCommand(_barry, reader_BLE.getFullCommand(), reader_BLE.stream)).
            Add(new WaitForAdvertisementCommand(_barry.Mac)).
            Add(new ReConnectCommand(_barry)).Execute();

            var json_content = zip_file_handler.GetFileContent("meta.json");
            var json_root = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(json_content));
            // The gui object is read directly, with no index key; if it is missing, the next line
            // throws a NullReferenceException.
            var gui_version_json = json_root["gui"] as JObject;

            var gui_major = (int)gui_version_json["major"];
            var gui_minor = (int)gui_version_json["minor"];

            new CommandGroup(new SetGuiVersionCommand(gui_major, gui_minor)).Execute();

            var reader_FNT = new ResourceFileReader(zip_file_handler.GetFileContent("font.bneres"));
            new CommandGroup(new WriteStreamCommand(_barry, reader_FNT.getFullCommand(), reader_FNT.stream)).
            Execute();

            var reader_TBL = new ResourceFileReader(zip_file_handler.GetFileContent("table.bneres"));
            new CommandGroup(new WriteStreamCommand(_barry, reader_TBL.getFullCommand(), reader_TBL.stream)).
            Execute();

            CommandGroup command_group_img = new CommandGroup();
            List<string> image_file_names = zip_file_handler.GetFiles();

            // Sorting fixes the send order by string comparison, not by number, so image10.bneres
            // comes before image2.bneres.
            image_file_names.Sort();

            foreach (string file_name in image_file_names)
            {
                // Other entries, such as font.bneres, text.bneres or meta.json, are skipped here.
                if (file_name.StartsWith("image") && file_name.EndsWith(".bneres"))
                {
                    ResourceFileReader reader_IMG = new ResourceFileReader(zip_file_handler.GetFileContent(file_name));
                    command_group_img.Add(new WriteStreamCommand(_barry, reader_IMG.getFullCommand(), reader_IMG.stream));
                }
            }

            // All matching images are collected first and sent as one group, after the table
            // resource and before the text resource.
            command_group_img.Execute();

            var reader_TXT = new ResourceFileReader(zip_file_handler.GetFileContent("text.bneres"));
            new CommandGroup(new WriteStreamCommand(_barry, reader_TXT.getFullCommand(), reader_TXT.stream)).
            Execute();

            // Same lookup as for the other family: a missing voice object or missing "0" entry
            // ends in a NullReferenceException.
            var voice_version_json = (json_root["voice"] as JObject)["0"] as JObject;
            var voice_major = (int)voice_version_json["major"];
            var voice_minor = (int)voice_version_json["minor"];

            new CommandGroup(new SetVoiceVersionCommand(voice_major, voice_minor)).Execute();

            var reader_VOI = new ResourceFileReader(zip_file_handler.GetFileContent("voice0.bneres"));
            new CommandGroup(new WriteStreamCommand(_barry, reader_VOI.getFullCommand(), reader_VOI.stream)).
            Execute();

            new CommandGroup(new RestartDeviceCommand(_barry)).Execute();
        }
    }
}
