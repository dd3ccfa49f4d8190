/*
 * Writes selected dongle settings from a DongleConfig, in this order: bit 1 of the selection mask
 * writes the mode, bit 2 the link power, bit 4 the link MAC and bit 8 the link channel. The first
 * failing command ends the task with its result and skips the rest, and settings already written
 * stay written.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleWriteConfiguration : TaskDongle
    {
        public DongleConfig Configuration => this.configuration;

        public uint DataSelection => this.dataSelection;

        /// <summary>
        /// Only the fields whose bits are set are read.
        /// </summary>
        private DongleConfig configuration;
        private uint dataSelection;

        public TaskDongleWriteConfiguration(DongleConfig configuration, uint dataSelection)
        {
            this.configuration = configuration;
            this.dataSelection = dataSelection;
            this.Priority = TaskPriorities.Highest;
        }

        protected override Result ExecuteTask()
        {
            // Example: a mask of 5 writes the mode and the link MAC and skips power and channel,
            // while a mask of 0 sends nothing and returns Success. Bits other than these four are
            // ignored.
            if (((int)this.dataSelection & 1) != 0)
            {
                CommandDCMode command = new CommandDCMode(this.configuration.Mode);
                Result result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if (((int)this.dataSelection & 2) != 0)
            {
                CommandDCWlinkPower command = new CommandDCWlinkPower(this.configuration.WlinkPower);
                Result result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if (((int)this.dataSelection & 4) != 0)
            {
                CommandDCWlinkMac command = new CommandDCWlinkMac(this.configuration.WlinkMac);
                Result result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if (((int)this.dataSelection & 8) != 0)
            {
                CommandDCWlinkChannel command = new CommandDCWlinkChannel(this.configuration.WlinkChannel);
                Result result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(485, "Write configuration");
    }
}
