/*
 * Erases the dongle's device list with one reset command addressed to 0 and returns that command's
 * result. The task is queued at Low priority.
 */
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleResetDeviceList : TaskDongle
    {
        public TaskDongleResetDeviceList() => this.Priority = TaskPriorities.Low;

        protected override Result ExecuteTask()
        {
            CommandMeltafenMonResetBDB command = new CommandMeltafenMonResetBDB(0U);
            Result result = this.ExecuteCommand(command);
            if (result != Result.Success)
            {
                return result;
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(728, "Erase device list");
    }
}
