/*
 * Reads the TONE_ONLY_MODE switch from the detector at ReceiverMacAdr into ToneOnlyMode. Send
 * requests the id by parameter read, and ReceiveMeltafenMonCommand accepts only a reply of that
 * type echoing the id, or an error reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetToneOnlyMode : CommandMeltafenMon
    {
        private BeaconConfig.Switchs toneOnlyMode;
        public BeaconConfig.Switchs ToneOnlyMode { get { return toneOnlyMode; } }

        public CommandMeltafenMonGetToneOnlyMode(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The payload is just the 4-byte little-endian parameter id.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.TONE_ONLY_MODE), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply ends the command with ErrorResponse, and ToneOnlyMode keeps its
            // earlier value.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.TONE_ONLY_MODE);

            // A reply for another parameter returns false and changes nothing.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // The byte after the echoed id is cast to Switchs without a check against defined
            // members.
            toneOnlyMode = (BeaconConfig.Switchs)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
