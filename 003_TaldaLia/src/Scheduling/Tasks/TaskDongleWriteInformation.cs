/*
 * Sets the dongle's licence by writing LicenceUnknown first and then the licence given to the
 * constructor, both to address 0.
 */
using TaldaLia.Control;
using TaldaLia.Device;
using TaldaLia.Protocol;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskDongleWriteInformation : TaskDongle
    {
        private readonly Dongle.LicenceTypes licence;
        private const int DongleServiceDateMajorVersion = 1;
        private const int DongleServiceDateMinorVersion = 50;

        public TaskDongleWriteInformation(Dongle.LicenceTypes licence)
        {
            Priority = TaskPriorities.Highest;
            this.licence = licence;
        }

        protected override Result ExecuteTask()
        {
            const uint macAddr = 0;
            // If the second write fails, the task returns with LicenceUnknown already sent. If the
            // first write fails, the requested licence is never sent.
            CommandMeltafenMonSetLicence command1 = new CommandMeltafenMonSetLicence(macAddr, Dongle.LicenceTypes.LicenceUnknown);
            Result result = this.ExecuteCommand(command1);
            if (result != Result.Success)
            {
                return result;
            }
            command1 = new CommandMeltafenMonSetLicence(macAddr, licence);
            result = this.ExecuteCommand(command1);
            if (result != Result.Success)
            {
                return result;
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(729, "Write information");

    }
}
