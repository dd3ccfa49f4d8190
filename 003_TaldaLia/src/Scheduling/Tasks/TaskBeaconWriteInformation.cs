/*
 * Writes a chosen subset of a beacon's stored information, one device command per item, in a fixed
 * order: warranty date, next service date, inventory number, region, device type with its
 * follow-up resets, then the service comment. Each item is gated by one bit of the selection mask
 * given to the constructor, and for the PrilanoB model some bits are cleared first. The first
 * command that does not return Success ends the task with that result, and writes already sent are
 * not undone.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using System;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskBeaconWriteInformation : TaskBeacon
    {
        /// <summary>
        /// Bit mask of the items to write. ExecuteTask may clear bits in it, so reading
        /// DataSelection after a run on a PrilanoB gives the reduced mask.
        /// </summary>
        private uint dataSelection;

        public uint DataSelection => this.dataSelection;

        public BeaconInformation Information => this.information;

        private BeaconInformation information;

        public TaskBeaconWriteInformation(Beacon target, BeaconInformation information, uint dataSelection)
          : base(target)
        {
            this.information = information;
            this.dataSelection = dataSelection;
            this.Priority = TaskPriorities.Medium;
        }

        protected override Result ExecuteTask()
        {
            Result result;
            if (Target.Model == DeviceModel.PrilanoB)
            {
                // Clears some selection bits before any test below, so every step whose bit is
                // cleared here is skipped for this model.
                this.dataSelection &= 4294955007U;
            }
            if ((this.dataSelection & 64U) != 0U)
            {
                CommandMeltafenMonSetWarrantyDate command = new CommandMeltafenMonSetWarrantyDate(Target.MacAddr, this.information.WarrantyDate);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if ((this.dataSelection & 128U) != 0U)
            {
                CommandMeltafenMonSetNextServiceDate command = new CommandMeltafenMonSetNextServiceDate(Target.MacAddr, this.information.NextServiceDate);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if ((this.dataSelection & 256U) != 0U)
            {
                CommandMeltafenMonSetInventoryNb command = new CommandMeltafenMonSetInventoryNb(Target.MacAddr, this.information.InventoryNumber);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if ((this.dataSelection & 1024U) != 0U)
            {
                // The region is written as Init first and only then as the requested value. If the
                // second write fails, the task returns after Init has already been sent.
                CommandSetDeviceRegion command = new CommandSetDeviceRegion(Target.MacAddr, BeaconInformation.DeviceRegion.Init);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
                command = new CommandSetDeviceRegion(Target.MacAddr, this.information.Region);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if ((this.dataSelection & 2097152U) != 0U)
            {
                // The device type follows the same Init-then-value pattern as the region. A
                // changed type is then followed by clearing the MMI settings, selecting the
                // default startup image and clearing the vital log, and each of these must succeed
                // before the next one runs.
                CommandMeltafenMonSetDeviceType command = new CommandMeltafenMonSetDeviceType(Target.MacAddr, DeviceType.Init);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
                command = new CommandMeltafenMonSetDeviceType(Target.MacAddr, this.information.Type);
                result = this.ExecuteCommand(command);
                if (result != Result.Success)
                {
                    return result;
                }
                CommandMeltafenMonClearMMISettings command2 = new CommandMeltafenMonClearMMISettings(Target.MacAddr);
                result = this.ExecuteCommand(command2);
                if (result != Result.Success)
                {
                    return result;
                }
                CommandMeltafenMonSetStartupImage command3 = new CommandMeltafenMonSetStartupImage(Target.MacAddr, CommandMeltafenMonSetStartupImage.StartupImages.Default);
                result = this.ExecuteCommand(command3);
                if (result != Result.Success)
                {
                    return result;
                }
                CommandMeltafenMonClearVitalLog command4 = new CommandMeltafenMonClearVitalLog(Target.MacAddr);
                result = this.ExecuteCommand(command4);
                if (result != Result.Success)
                {
                    return result;
                }
            }
            if ((this.dataSelection & 1048576U) != 0U)
            {
                // Splits ServiceComment into sixteen slots of 16 characters each. Text past 256
                // characters is not written, and every slot is sent, including empty ones.
                for (CommandSetServiceComment.COMMENTS comments = CommandSetServiceComment.COMMENTS.Comment0; (int)comments <= 15; ++comments)
                {
                    string comment;
                    // Example with a 40-character comment: slot 0 gets characters 0-15, slot 1
                    // gets 16-31 and slot 2 gets the last 8. From slot 3 on, the start index
                    // passes the end, Substring throws, and the slot is sent as an empty string.
                    try
                    {
                        comment = this.information.ServiceComment.Substring(16 * (int)comments, Math.Min(16, this.information.ServiceComment.Length - 16 * (int)comments));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        comment = "";
                    }
                    CommandSetServiceComment command = new CommandSetServiceComment(Target.MacAddr, comments, comment);
                    result = this.ExecuteCommand(command);
                    if (result != Result.Success)
                    {
                        return result;
                    }
                }
            }
            return Result.Success;
        }

        public override string ToString() => MultiLang.ml.ml_string(480, "Write information to Prilano") + " '" + this.Target.BeaconID + "'";
    }
}
