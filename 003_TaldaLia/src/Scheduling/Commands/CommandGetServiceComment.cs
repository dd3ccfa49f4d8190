using System;
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads one of the sixteen 16-character pieces of the service comment, like
    /// CommandMeltafenMonGetOwner reads an owner line.
    /// </summary>
    class CommandGetServiceComment : CommandMeltafenMon
    {
        internal enum COMMENTS { Comment0, Comment1, Comment2, Comment3, Comment4, Comment5, Comment6, Comment7, Comment8, Comment9, Comment10, Comment11, Comment12, Comment13, Comment14, Comment15 };

        public const int COMMENTTEXTLENGTH = 16;

        private uint parameter2read;

        public string Comment { get; private set; }

        public CommandGetServiceComment(uint macAdr, COMMENTS comment) : base(macAdr)
        {
            // Comment ids run consecutively from COMMENT0_S, so Comment3 reads id COMMENT0_S + 3.
            parameter2read = (uint)MeltafenMonProtocol.READ_WRITE_PARAMETER.COMMENT0_S + (uint)comment;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];
            ByteArrayHelper.WriteUInt32LittleEndian(parameter2read, parameter, 0);
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // The reply must echo this piece's id, so an answer for another piece is left for its
            // own command.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != parameter2read)
            {
                return false;
            }

            // Always 16 bytes: a shorter reply leaves the tail zero, and a longer one is cut at
            // 16. The copy uses parameter.Length, not parameterLength.
            byte[] arr = new byte[COMMENTTEXTLENGTH];
            Array.Copy(parameter, 4, arr, 0, Math.Min(parameter.Length - 4, COMMENTTEXTLENGTH));
            Comment = BeaconFont.Instance().ConvertByteArrayToString(arr);
            commandResult = Result.Success;
            return true;
        }
    }
}
