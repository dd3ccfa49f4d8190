/*
 * Optionally erases the device list at address 0. It then sends a ping and blocks the running
 * thread for a fixed time chosen by the link region.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using System.Threading;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleRefreshDeviceList : TaskDongle
    {
        private bool delete;
        private DongleConfig.WlinkMacs wlinkRegion;

        public TaskDongleRefreshDeviceList(bool delete, DongleConfig.WlinkMacs wlinkRegion)
        {
            this.delete = delete;
            this.wlinkRegion = wlinkRegion;
            this.Priority = TaskPriorities.Low;
        }

        protected override Result ExecuteTask()
        {
            if (this.delete)
            {
                CommandMeltafenMonResetBDB command = new CommandMeltafenMonResetBDB(0U);
                Result result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            CommandPing command1 = new CommandPing();
            // The ping's result is not checked. The task returns Success once any requested erase
            // has succeeded.
            this.ExecuteCommand(command1);
            if (this.wlinkRegion == DongleConfig.WlinkMacs.EU868)
            {
                // EU868 waits 6000 ms and every other region waits 12000 ms, so this task holds
                // its thread for at least 6 s.
                Thread.Sleep(6000);
            }
            else
            {
                Thread.Sleep(12000);
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(484, "Rebuild device list");
    }
}
