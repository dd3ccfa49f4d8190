/*
 * Waits for a given device to advertise again. After a five-second pause it enables scanning, sets
 * a pulse rule that matches reports with first byte 41 and the device's MAC, and waits up to ten
 * seconds.
 */
using System;
using System.Linq;
using NORLANIA.Commands;
using NORLANIA.HID.Commands;
using NORLANIA.Util;


namespace NORLANIA.HID.Commands
{
    public class WaitForAdvertisementCommand : ProtocolCommandBase
    {
        readonly byte[] _mac = null;

        private static readonly byte[] scanRecRule = new byte[] { 41, 7,0,0,0,0,0,0,2 };

        public WaitForAdvertisementCommand(byte[] mac)
        {
            _mac = mac;
        }
        public override void Execute()
        {
            new DelayCommand(5000).Execute();
            new NORLANIA.Commands.ScanningEnableCommand().Execute();

            ProtocolDongle protocol = ProtocolDongle.Instance;
            // Only the first byte and the MAC bytes are checked; the report's second byte is
            // ignored.
            Func<byte[], bool> pulserule = received => received[0] == 41 &&
                                                       received.SubArray(2, 6).SequenceEqual(_mac);
            ((IProtocol)protocol).SetPulseRule(pulserule);
            ((IProtocol)protocol).WaitForReceive(10000);
        }
    }
}
