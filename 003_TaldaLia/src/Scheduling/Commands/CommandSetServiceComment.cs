using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Writes one of the sixteen 16-character pieces of the service comment, like
    /// CommandMeltafenMonSetOwner writes an owner line.
    /// </summary>
    class CommandSetServiceComment : CommandMeltafenMon
    {
        internal enum COMMENTS { Comment0, Comment1, Comment2, Comment3, Comment4, Comment5, Comment6, Comment7, Comment8, Comment9, Comment10, Comment11, Comment12, Comment13, Comment14, Comment15 };

        public const int COMMENTTEXTLENGTH = 16;

        private byte[] commentText;
        private int parameter2write;

        public CommandSetServiceComment(uint macAdr, COMMENTS comment, string commentText) : base(macAdr)
        {
            // The limit counts characters before conversion; a null text throws
            // NullReferenceException here.
            if (commentText.Length > COMMENTTEXTLENGTH)
            {
                throw new Exception("text too long CommandSetServiceComment()");
            }
            this.commentText = BeaconFont.Instance().ConvertStringToByteArray(commentText, COMMENTTEXTLENGTH);
            // Comment ids run consecutively from COMMENT0_S, so Comment5 writes id COMMENT0_S + 5.
            parameter2write = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.COMMENT0_S + (int)comment;
        }

        protected override Result Send()
        {
            // Always 20 bytes: the id in bytes 0-1, bytes 2-3 zero, the text from byte 4.
            byte[] value = new byte[4 + COMMENTTEXTLENGTH];
            value[1] = (byte)(parameter2write >> 8);
            value[0] = (byte)parameter2write;
            // At most 16 bytes are copied; a shorter array leaves the tail zero.
            Array.Copy(commentText, 0, value, 4, Math.Min(commentText.Length, COMMENTTEXTLENGTH));
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    // The acknowledge must echo the two id bytes; one for another piece is left
                    // for its own command.
                    if ((parameter[0] != (byte)parameter2write) || (parameter[1] != (byte)(parameter2write >> 8)))
                    {
                        return false;
                    }
                    commandResult = Result.Success;
                    return true;
            }
            return false;
        }
    }
}
