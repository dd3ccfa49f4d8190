/*
 * Updates one device family from a password-protected zip. It writes the app image, waits for the
 * device to advertise again and reconnects, then does the same for the BLE image. After that it
 * reads the voice version from meta.json and sends it, writes the voice resource and restarts the
 * device. Each step runs only after the previous one has returned, and the version is sent before
 * the voice data it belongs to.
 */
using NORLANIA.FileHandling;
using NORLANIA.Models;
using SYVALIX_Updater_BLE.ResourceFiles;
using NORLANIA.Stores;
using Newtonsoft.Json.Linq;

using System.Text;
using Newtonsoft.Json;

namespace NORLANIA.HID.Commands
{
    public class UpdateFirmwareBarryB : ProtocolCommandBase
    {
        readonly Prilano2 _barry = null;
        readonly string _zip_file_path = null; 
        readonly string _password = null;

        readonly ContextStore _contextStore;

        public UpdateFirmwareBarryB(Prilano2 barry, string zip_file_path, string password)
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
            // The write, the wait for the device's advertisement and the reconnect are added to
            // one group in that order.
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

            // If meta.json has no voice object, the as cast yields null and this line throws a
            // NullReferenceException; a missing "0" entry makes the next line throw instead.
            var voice_version_json = (json_root["voice"] as JObject)["0"] as JObject;
            var voice_major = (int)voice_version_json["major"];
            var voice_minor = (int)voice_version_json["minor"];

            new CommandGroup(new SetVoiceVersionCommand(voice_major, voice_minor)).Execute();

            var reader_VOI = new ResourceFileReader(zip_file_handler.GetFileContent("voice0.bneres"));
            new CommandGroup(new WriteStreamCommand(_barry, reader_VOI.getFullCommand(), reader_VOI.stream)).
            Execute();

            // The restart is the final step, after every resource has been written.
            new CommandGroup(new RestartDeviceCommand(_barry)).Execute();
        }
    }
}
