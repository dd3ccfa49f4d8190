namespace TaldaLia.Scheduling.Tasks
{
    using Device;
    using Scheduling.Commands;
    /// <summary>
    /// TaskBeaconReset resets the given device
    /// </summary>
    class TaskBeaconReset : TaskBeacon
    {
        private const int StartupTimeout = 15000; // ms

        /// <summary>
        /// Initializes a new instance of the TaskBeaconReset class
        /// </summary>
        /// <param name="target">The target beacon to be reset</param>
        public TaskBeaconReset(Beacon target)
        : base(target)
        {
            // Medium, above the Low priority of the information read task.
            base.Priority = TaskPriorities.Medium;
        }

        /// <summary>
        /// Executes the task
        /// </summary>
        /// <returns>
        /// Result.Success on success, otherwise a error code
        /// </returns>
        protected override Result ExecuteTask()
        {
            Result returnValue;

            // First: Try to use new command Softreset
            CommandMeltafenMonSoftreset boardSoftreset =
                new CommandMeltafenMonSoftreset(this.Target.MacAddr);
            // Passes 35 where the read commands pass 6.
            returnValue = this.ExecuteCommand(boardSoftreset, CommandTimeoutDefault, 35);

            // if Prilano didn't answer, don't try the old Reset command
            if (returnValue == Result.ErrorTimeout)
            {
                // A timeout means the device did not answer, so the old command is skipped and the
                // timeout is returned as is.
                return returnValue;
            }

            //if execution of command failed, use old resetCommand
            if (returnValue != Result.Success)
            {
                // Any failure other than a timeout falls back to the old reset command. Only its
                // failure ends the task here.
                CommandMeltafenMonReset boardReset =
                    new CommandMeltafenMonReset(this.Target.MacAddr);
                returnValue = this.ExecuteCommand(boardReset);
                if (returnValue != Result.Success)
                {
                    return returnValue;
                }
            }


            // Wlink inactivities
            CommandMeltafenMonActivateWLink cmd = new CommandMeltafenMonActivateWLink(Target.MacAddr, CommandMeltafenMonActivateWLink.WLinkActivities.Active8Min);
            // Runs after either reset succeeded and asks for the wireless link to stay active for
            // the Active8Min period. Its failure is the task's result even though the reset itself
            // went through.
            returnValue = ExecuteCommand(cmd, CommandTimeoutDefault, 50);
            if (returnValue != Result.Success)
            {
                return returnValue;
            }

            return Result.Success;
        }

        /// <summary>
        /// Gets a human readable completion information, which describes the task
        /// </summary>
        /// <returns>Task information string</returns>
        public override string ToString()
        {
            return MultiLang.ml.ml_string(477, "Restarting Prilano") + " '" + base.Target.BeaconID + "'";
        }
    }
}
