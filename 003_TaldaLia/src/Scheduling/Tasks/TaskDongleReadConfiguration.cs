/*
 * Reads the dongle's configuration into a new DongleConfig. The status command supplies the mode,
 * link power, link MAC and link channel, and a second command, queried with address 0, supplies
 * the golden device serial number. A failed command returns its result at once.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleReadConfiguration : TaskDongle
    {
        public DongleConfig Configuration => this.configuration;

        private DongleConfig configuration;

        public TaskDongleReadConfiguration() => this.Priority = TaskPriorities.Highest;

        protected override Result ExecuteTask()
        {
            // The object is replaced on every run, so after a failure Configuration holds a partly
            // filled object rather than the previous read.
            this.configuration = new DongleConfig();
            CommandDCGetStatus command1 = new CommandDCGetStatus();
            Result result = this.ExecuteCommand(command1);
            if (result != Result.Success)
            {
                return result;
            }
            this.configuration.Mode = command1.Mode;
            this.configuration.WlinkPower = command1.WlinkPower;
            this.configuration.WlinkMac = command1.WlinkMac;
            this.configuration.WlinkChannel = command1.WlinkChannel;
            CommandMeltafenMonGetGoldenDeviceSerialNb command2 = new CommandMeltafenMonGetGoldenDeviceSerialNb(0U);
            result = this.ExecuteCommand(command2);
            if (result != Result.Success)
            {
                return result;
            }
            this.configuration.GoldenDeviceSerialNb = command2.GoldenDeviceSerialNb;
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(481, "Read settings");
    }
}
