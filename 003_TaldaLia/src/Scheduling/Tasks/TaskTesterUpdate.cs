/*
 * Updates the tester's firmware with the same steps as TaskDongleUpdate, but reconnects through
 * ConnectTester, waits at most 10 s for each attach event and writes no log. CommandUC is sent,
 * the attach event is awaited, the link is reopened, and CommandUC is sent again for the bytes per
 * message and the flash start. ExecuteUpgrade then streams the image in blocks and sends
 * CommandUE, and the link is reopened once more.
 */
using TaldaLia.Control;
using TaldaLia.Device;
using TaldaLia.HID;
using TaldaLia.Scheduling.Commands;
using System;
using System.Threading;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskTesterUpdate : TaskDongle
    {
        private BeaconFirmware firmware;
        private char codeSizePerMessage;
        private uint flashStartAddress;
        private uint flashAreaSize;
        private MeltafenControl meltafenControl;
        private uint macAdr;

        private const int updateRetryCount = 5;
        private const int upgradeDataTimeout = 10 * 1000;
        private const int upgradeDataRetry = 0;

        public TaskTesterUpdate(uint macAdr, BeaconFirmware firmware, MeltafenControl meltafenControl)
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
            // This first result is overwritten by the second send without being checked.
            result = this.ExecuteCommand(command1, 1000, 0);

            // Whether the event fired or 10 s passed, the steps continue the same way.
            meltafenControl.UsbDeviceAttachedEvent.WaitOne(upgradeDataTimeout);
            HidWrapper.Instance().ConnectTester();
            Thread.Sleep(3500);
            result = this.ExecuteCommand(command1, 1000, 1);
            // Only ErrorClosed gets one reconnect and resend. Other failures return directly.
            if(result != Result.Success && result == Result.ErrorClosed)
            {
                HidWrapper.Instance().ConnectTester();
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
            HidWrapper.Instance().ConnectTester();
            Thread.Sleep(1500);
            return result;
        }

        public override string ToString() => MultiLang.ml.ml_string(1093, "Updating Tester");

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
            // Each block is 4 address bytes in the machine's byte order plus codeSizePerMessage
            // code bytes, and unused tail bytes of the last block are left as 0xFF. For example,
            // 32 bytes per message and a 70-byte image give blocks at offsets 0, 32 and 64, the
            // last with 6 code bytes and 26 padding bytes.
            byte[] dest = new byte[4U + this.codeSizePerMessage];
            byte[] src = new byte[this.codeSizePerMessage];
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
            meltafenControl.UsbDeviceAttachedEvent.WaitOne(upgradeDataTimeout);
            // Success is returned whatever CommandUE or the wait reports.
            return Result.Success;
        }
    }
}
