/*
 * Reads the tester's firmware version and serial number, addressing it with the same fixed address
 * that TaskTesterSelftest uses. It derives from TaskDongle, so it needs no target beacon.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskTesterReadInformation : TaskDongle
    {
        private string testerSerialNb = "";
        private SwVersion testerSwVersion;

        public string TesterSerialNb => this.testerSerialNb;

        public SwVersion TesterSwVersion => this.testerSwVersion;

        public TaskTesterReadInformation() => this.Priority = TaskPriorities.Highest;

        protected override Result ExecuteTask()
        {
            uint macAddr = 2947526575u;
            CommandDI command1 = new CommandDI(macAddr);
            Result result = this.ExecuteCommand(command1);
            if (result != Result.Success)
            {
                return result;
            }
            // Unlike the dongle read, a failed identity command is returned here, and version
            // 255.255 is what means no firmware.
            if(command1.SWVersion.Major == 255 && command1.SWVersion.Minor == 255)
            {
                return Result.ErrorNoFW;
            }
            CommandMeltafenMonVersion command3 = new CommandMeltafenMonVersion(macAddr);
            result = this.ExecuteCommand(command3);
            if (result != Result.Success)
            {
                return result;
            }
            this.testerSwVersion = command3.SwVersion;
            CommandMeltafenMonGetSerialNb command5 = new CommandMeltafenMonGetSerialNb(macAddr);
            result = this.ExecuteCommand(command5);
            if (result != Result.Success)
            {
                return result;
            }
            this.testerSerialNb = command5.SerialNb;
            return Result.Success;
        }

        /// <summary>
        /// This label is not passed through MultiLang, so it is not translated.
        /// </summary>
        public override string ToString() => "Read information";
    }
}
