/*
 * Opens a password-protected zip in the program base path, reads two firmware images from it and
 * streams each to the dongle over the dongle protocol. The first image is sent with
 * no_stream_response set and the second without it. Each write runs in its own CommandGroup, and
 * the second starts only after the first group's Execute has returned.
 */
using System.IO;
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using static NORLANIA.HID.Protocol;
using SYVALIX_Updater_BLE.ResourceFiles;
using NORLANIA.Stores;

namespace NORLANIA.Commands.BLECommands
{
    public class UpdateStickFirmwareCommand : ProtocolCommandBase
    {
        private readonly ContextStore _contextStore;

        public UpdateStickFirmwareCommand()
        {
            // The context store is fetched once, at construction, so program_base_path is read
            // when Execute runs.
            _contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
        }

        public override void Execute()
        {
            var zipPath = Path.Combine(_contextStore.program_base_path, "firmware_dongle.zip");
            var password = "<FIRMWARE_ZIP_PASSWORD>";
            ZipFileHandler zip = new ZipFileHandler(zipPath, password);

            ResourceFileReader streamStick = new ResourceFileReader(zip.GetFileContent("dongle.bup"));
            new CommandGroup(2).Add(new WriteStreamCommand(null, streamStick.getFullCommand(), streamStick.stream, USB_PROTOCOL.PROTOCOL_DONGLE, USB_SOURCE_DEST.DONGLE)
                                                .no_stream_response()).Execute();

            ResourceFileReader streamBle = new ResourceFileReader(zip.GetFileContent("ble.bup"));
            // This write leaves out no_stream_response, so it is the only one of the two that
            // takes the normal stream response path.
            new CommandGroup(2).Add(new WriteStreamCommand(null, streamBle.getFullCommand(), streamBle.stream, USB_PROTOCOL.PROTOCOL_DONGLE, USB_SOURCE_DEST.DONGLE))
                                                .Execute();
            System.Console.WriteLine("update dongle done.");
        }
    }
}
