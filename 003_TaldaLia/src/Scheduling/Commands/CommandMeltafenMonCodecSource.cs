/*
 * Selects the codec source (IF, HEADSET or MIC) of a beacon with TC_CODEC_SOURCE. The choice is
 * sent as a single raw byte after four zero bytes.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonCodecSource : CommandMeltafenMon
    {
        private CodecSources codecSource;

        /// <summary>
        /// The implicit values are IF = 0, HEADSET = 1 and MIC = 2.
        /// </summary>
        internal enum CodecSources {IF, HEADSET, MIC};

        public CommandMeltafenMonCodecSource(uint macAdr, CodecSources codecSource ) : base(macAdr)
        {
            this.codecSource = codecSource;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4 + 1];

            // The enum value is sent as is: MIC goes out as 0x02, not as the character '2'.
            parameter[4] = (byte)this.codecSource;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CODEC_SOURCE, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Replies other than TC_ERROR or the TC_CODEC_SOURCE echo return false.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CODEC_SOURCE)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
