/*
 * Reads identity data from the dongle in a fixed sequence, storing each value as soon as its
 * command succeeds: device type, licence, software version and serial number, then a
 * mode-configuration command, then the next service date. The service date is only requested when
 * the version read earlier is at least 1.50, so the version read must stay ahead of CheckVersion.
 * Every addressed command here uses address 0. Any failing command ends the task with its result
 * and leaves the later fields at their defaults.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;
using TaldaLia.Scheduling.Commands;
using System;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleReadInformation : TaskDongle
    {
        private const int DongleServiceDateMajorVersion = 1;
        private const int DongleServiceDateMinorVersion = 50;

        private string dongleSerialNb = "";
        private SwVersion dongleSwVersion;
        /// <summary>
        /// MaxValue until a run sets it, and MinValue after a run on firmware older than 1.50.
        /// </summary>
        private DateTime dongleServiceDate = DateTime.MaxValue;
        private Dongle.LicenceTypes licence = Dongle.LicenceTypes.LicenceUnknown;

        public DeviceType Type { get; private set; }

        public string DongleSerialNb => this.dongleSerialNb;

        public SwVersion DongleSwVersion => this.dongleSwVersion;

        public DateTime DongleServiceDate => this.dongleServiceDate;

        public Dongle.LicenceTypes Licence => this.licence;

        public TaskDongleReadInformation() => this.Priority = TaskPriorities.Highest;

        protected override Result ExecuteTask()
        {
            uint macAddr = 0;
            CommandDI command1 = new CommandDI(macAddr);
            Result result = this.ExecuteCommand(command1);
            // Only a successful reply reporting version 0.0 ends the task here with ErrorNoFW. Any
            // other outcome goes on to the device-type read.
            if (result == Result.Success && command1.SWVersion.Major == 0 && command1.SWVersion.Minor == 0)
            {
                return Result.ErrorNoFW;
            }
            CommandMeltafenMonGetDeviceType command2 = new CommandMeltafenMonGetDeviceType(macAddr);
            result = this.ExecuteCommand(command2);
            if (result != Result.Success)
            {
                return result;
            }
            this.Type = command2.Type;
            CommandMeltafenMonGetLicence command3 = new CommandMeltafenMonGetLicence(macAddr);
            result = this.ExecuteCommand(command3);
            if (result != Result.Success)
            {
                return result;
            }
            this.licence = command3.Licence;
            CommandMeltafenMonVersion command4 = new CommandMeltafenMonVersion(macAddr);
            result = this.ExecuteCommand(command4);
            if (result != Result.Success)
            {
                return result;
            }
            this.dongleSwVersion = command4.SwVersion;
            CommandMeltafenMonGetSerialNb command5 = new CommandMeltafenMonGetSerialNb(macAddr);
            result = this.ExecuteCommand(command5);
            if (result != Result.Success)
            {
                return result;
            }
            this.dongleSerialNb = command5.SerialNb;
            CommandDCModeConfig command6 = new CommandDCModeConfig(DongleCommandProtocol.DcModeConfigParameters.DC_MODE_SEND_MODE);
            result = this.ExecuteCommand(command6);
            if (result != Result.Success)
            {
                return result;
            }
            if (this.CheckVersion(1, 50))
            {
                CommandMeltafenMonGetNextServiceDate command7 = new CommandMeltafenMonGetNextServiceDate(macAddr);
                result = this.ExecuteCommand(command7);
                if (result != Result.Success)
                {
                    return result;
                }
                // Runs on the service-date command before the date is copied out of it below.
                DateRestoreUtil.checkForRestoration(command7, command5.SerialNb, macAddr);

                this.dongleServiceDate = command7.BeaconNextServiceDate;

            }
            else
            {
                // MinValue marks that this firmware was not asked for a service date.
                this.dongleServiceDate = DateTime.MinValue;
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(483, "Read information");

        private bool CheckVersion(int major, int minor)
        {
            try
            {
                // True when the version is at or above major.minor. With 1 and 50, version 1.49
                // gives false, while 1.50 and 2.0 give true. Any exception during the comparison
                // gives false, the same as an older version.
                return this.dongleSwVersion.Major > major || this.dongleSwVersion.Major == major && !(this.dongleSwVersion.Minor < minor);
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
