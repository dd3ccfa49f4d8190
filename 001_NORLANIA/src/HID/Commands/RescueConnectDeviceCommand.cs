/*
 * Reconnects to a Prilano2 device and refreshes what the model knows about it. Execute runs the
 * connect, maintenance-access, tone and device-info commands synchronously in that order. It then
 * unpacks the info reply into family, device type, hardware index, six version fields, voice type
 * and battery level. MaintenanceMode is false during the sequence and becomes true only after
 * parsing, followed by a Prilano2Store update. Last, scanning is marked off and a scan-disable
 * command is queued with three retries.
 */
using NORLANIA.Commands;
using NORLANIA.HID;
using NORLANIA.Models;
using NORLANIA.Stores;
using System;
using System.Linq;
using System.Text;

namespace NORLANIA.HID.Commands
{
    public class RescueConnectDeviceCommand : ProtocolCommandBase
    {
        NORLANIA.Models.Prilano2 _prilano { get; }

        public RescueConnectDeviceCommand(Prilano2 prilano) : base()
        {
            _prilano = prilano;
        }

        public override void Execute()
        {
            _prilano.MaintenanceMode = false;
            // The MAC bytes are logged by decoding them as UTF-8 text.
            Console.WriteLine("SYVALIXCommands RescueDeviceCommandMac: " + Encoding.UTF8.GetString(_prilano.Mac));
            new ConnectToBeaconCommand(_prilano).Execute();
            new AccessWithMaintenanceRightsCommand().Execute();
            new MakeToneCommand().Execute();
            ReadDeviceInfoCommand cmd = new ReadDeviceInfoCommand();
            cmd.Execute();
            // Reply layout used below: bytes 2, 3 and 4 are single values, four 6-byte versions
            // start at 5, 11, 17 and 23, and two 2-byte versions start at 29 and 31. Bytes 33 and
            // 34 follow, so the reply must hold at least 35 bytes or indexing throws.
            byte[] data = cmd.Result;
            _prilano.Family = data[2];
            _prilano.DeviceType = data[3];
            _prilano.HardwareIndex = data[4];
            _prilano.FirmwareVersionWithSVN = new BarryVersion(data.SubArray(5, 6));
            _prilano.BootloaderVersionWithSVN = new BarryVersion(data.SubArray(11, 6));
            _prilano.FirmwareBLEVersionWithSVN = new BarryVersion(data.SubArray(17, 6));
            _prilano.BootloaderBLEVersionWithSVN = new BarryVersion(data.SubArray(23, 6));
            _prilano.GUIVersion = new BarryVersion(data.SubArray(29, 2));
            _prilano.AudioVersion = new BarryVersion(data.SubArray(31, 2));
            _prilano.AudioVoiceType = data[33];
            _prilano.BatteryLevel = data[34];

            // If any earlier step throws, this line is never reached, so MaintenanceMode stays
            // false and the store is not updated.
            _prilano.MaintenanceMode = true;
            App.ServiceManager.RequestServiceOfType<Prilano2Store>().Update();

            // search is initiated from gui, after scan is enabled again, we need to stop the search again!
            SYVALIXCommandHandler.connection_state.is_scanning = false;
            // The local scanning flag is cleared before the disable command is queued, so the
            // handler treats scanning as off before the device confirms it.
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new ScanningDisableCommand()).Retrys(3));
        }
    }
}
