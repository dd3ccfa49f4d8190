/*
 * Sends one boot-mode command carrying the mode given to the constructor and returns its result.
 * Unlike the other tasks here, it has no ToString override of its own.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleSetBootMode : TaskDongle
    {
        private DongleConfig.WlinkBootMode mode;

        public TaskDongleSetBootMode(DongleConfig.WlinkBootMode mode)
        {
            this.Priority = TaskPriorities.Low;
            this.mode = mode;
        }

        protected override Result ExecuteTask()
        {
            CommandDCBootMode command = new CommandDCBootMode(this.mode);
            Result result = this.ExecuteCommand(command);
            if (result != Result.Success)
            {
                return result;
            }
            return Result.Success;
        }
    }
}
