/*
 * Fetches an array of addresses with one dongle command and exposes it as MacAddrArray.
 */
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleReadDeviceList : TaskDongle
    {
        public uint[] MacAddrArray => this.macAddrArray;

        private uint[] macAddrArray;

        public TaskDongleReadDeviceList()
        {
            this.Priority = TaskPriorities.Low;
            // Stays null until a run succeeds. A failed run leaves whatever an earlier successful
            // run stored.
            this.macAddrArray = null;
        }

        protected override Result ExecuteTask()
        {
            CommandDCMacAddr command = new CommandDCMacAddr();
            Result result = this.ExecuteCommand(command);
            if (result != Result.Success)
            {
                return result;
            }
            this.macAddrArray = command.MacAddrArray;
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(482, "Read device list");
    }
}
