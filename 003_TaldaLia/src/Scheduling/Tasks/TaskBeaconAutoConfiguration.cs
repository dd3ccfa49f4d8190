using TaldaLia.Device;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Applies one entry of an auto-configuration file (.bac) to a beacon: the whole
    /// configuration, the information values the file set, then the start-up picture, each part
    /// only when the file has it. The first failing part ends the task with its result.
    /// </summary>
    class TaskBeaconAutoConfiguration : TaskBeacon
    {
        private readonly BeaconAutoConfiguration autoConfiguration;

        public BeaconAutoConfiguration AutoConfiguration { get { return autoConfiguration; } }

        public TaskBeaconAutoConfiguration(Beacon target, BeaconAutoConfiguration autoConfiguration)
            : base(target)
        {
            this.autoConfiguration = autoConfiguration;
            this.Priority = TaskPriorities.Medium;
        }

        protected override Result ExecuteTask()
        {
            Result result;
            if (autoConfiguration.Configuration != null)
            {
                result = new TaskBeaconWriteConfiguration(Target, autoConfiguration.Configuration).Execute(this);
                if (result != Result.Success)
                    return result;
            }
            if (autoConfiguration.Information != null)
            {
                result = new TaskBeaconWriteInformation(Target, autoConfiguration.Information, autoConfiguration.Information.ValidatedData).Execute(this);
                if (result != Result.Success)
                    return result;
            }
            if (autoConfiguration.Picture != null)
            {
                return new TaskBeaconPictureDownload(Target, autoConfiguration.Picture).Execute(this);
            }
            return Result.Success;
        }

        public override string ToString()
        {
            return MultiLang.ml.ml_string(479, "Write settings to Prilano") + " '" + Target.BeaconID + "'";
        }
    }
}
