/*
 * Function-test step, titled with the translated bluetooth text, that sends one read-parameter
 * request when it becomes active. The request is built once at construction from a fixed unsigned
 * number as bytes and queued on the SYVALIX command handler.
 */
using System;
using System.Text;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class BluetoothTestStep : TestStep
    {
        private ProtocolCommandBase _testCommand;

        public BluetoothTestStep()
            : base(TranslationSource.Instance["xd205_bluetooth"])
        {
            // BitConverter produces four bytes in the machine's own byte order, which is
            // little-endian on typical Windows hardware.
            byte[] testData = BitConverter.GetBytes(333u);
            _testCommand = new ReadParameterTesterCommand(testData);
        }

        public override void Activate()
        {
            base.Activate();
            if (_testCommand != null)
            {
                // The same command instance is reused, so activating the step twice queues the
                // same object twice.
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(_testCommand));
            }
        }
    }
}
