/*
 * Updates the dongle's firmware over HID in two phases. ExecuteTask sends CommandUC, waits up to
 * 25 s for a USB attach event, reconnects, and sends CommandUC again to learn the bytes per
 * message and the flash start address. ExecuteUpgrade then streams the image and ends with
 * CommandUE. The connection is reopened after both phases, so the task must run on a thread that
 * may block for tens of seconds.
 */
using log4net;
using TaldaLia.Control;
using TaldaLia.Device;
using TaldaLia.HID;
using TaldaLia.Scheduling.Commands;
using System;
using System.Reflection;
using System.Threading;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleUpdate : TaskDongle
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private BeaconFirmware firmware;
        /// <summary>
        /// Held in a char but used as a byte count. It is set from CommandUC before ExecuteUpgrade
        /// sizes its buffers with it.
        /// </summary>
        private char codeSizePerMessage;
        private uint flashStartAddress;
        private uint flashAreaSize;

        private MeltafenControl meltafenControl;
        private uint macAdr;

        private const int updateRetryCount = 5;
        private const int upgradeDataTimeout = 10 * 1000;
        private const int upgradeDataRetry = 0;

        public TaskDongleUpdate(uint macAdr, BeaconFirmware firmware, MeltafenControl meltafenControl)
        {
            this.Priority = TaskPriorities.VeryHigh;
            this.firmware = firmware;
            this.meltafenControl = meltafenControl;
            this.macAdr = macAdr;
        }

        protected override Result ExecuteTask()
        {
            Result result;
            CommandUC command1 = new CommandUC(macAdr);
            // The result of this first send is replaced below without being checked.
            result = this.ExecuteCommand(command1, 1000, 0);
            log.Info("Waiting for attach ... (25 s)");
            // The wait's outcome is ignored, so after 25 s without an attach event the steps go on
            // the same way.
            this.meltafenControl.UsbDeviceAttachedEvent.WaitOne(25000);
            log.Info("Attached event received or timeout occured");
            HidWrapper.Instance().Connect();
            Thread.Sleep(3500);
            result = this.ExecuteCommand(command1, 1000, 1);
            // Only an ErrorClosed reply gets one reconnect and one more send. Any other failure
            // returns at once.
            if (result != 0 && result == Result.ErrorClosed)
            {
                HidWrapper.Instance().Connect();
                result = this.ExecuteCommand(command1, 1000, 1);
            }
            if (result != Result.Success)
            {
                return result;
            }
            this.codeSizePerMessage = command1.CodeBytesPerMessage;
            this.flashStartAddress = command1.FlashAreaStartAddress;
            this.flashAreaSize = this.firmware.m_BupHeader.nImageSize_0;
            result = this.ExecuteUpgrade();
            Thread.Sleep(1000);
            HidWrapper.Instance().Connect();
            Thread.Sleep(1500);
            return result;
        }

        public override string ToString() => MultiLang.ml.ml_string(1080, "Updating W-Link Stick");

        private Result ExecuteUpgrade()
        {
            CommandUS command1 = new CommandUS(this.macAdr, this.firmware);
            Result result = this.ExecuteCommand(command1, 5000, 0);
            if (result != Result.Success)
            {
                return result;
            }
            uint offset = 0;
            byte position = 0;
            // Each message is a 4-byte flash address in the machine's byte order, followed by one
            // block of code bytes.
            byte[] dest = new byte[4U + this.codeSizePerMessage];
            byte[] src = new byte[this.codeSizePerMessage];
            // Example with 64 bytes per message and a 150-byte image: blocks start at offsets 0,
            // 64 and 128, and the last block carries 22 image bytes padded with 42 bytes of 0xFF.
            // With 0 bytes per message the loop does not run.
            while (offset < this.flashAreaSize && position < this.codeSizePerMessage)
            {
                Array.Copy(BitConverter.GetBytes(this.flashStartAddress + offset), dest, 4);
                for (int index = 0; index < this.codeSizePerMessage; ++index)
                {
                    src[index] = byte.MaxValue;
                }
                for (; position < this.codeSizePerMessage && offset < this.flashAreaSize; ++position)
                {
                    src[position] = this.firmware.FirmwareCodeData[offset];
                    ++offset;
                }
                Array.Copy(src, 0, dest, 4, this.codeSizePerMessage);
                position = 0;
                new CommandUD(this.macAdr, dest).SendCommand();
            }
            CommandUE command2 = new CommandUE(this.macAdr);
            result = this.ExecuteCommand(command2, 200, 10);
            log.Info("Waiting for attach ... (10 s)");
            this.meltafenControl.UsbDeviceAttachedEvent.WaitOne(upgradeDataTimeout);
            log.Info("Attached event received or timeout occured");
            // Returns Success whatever CommandUE or the 10 s attach wait reports.
            return Result.Success;
        }
    }
}
