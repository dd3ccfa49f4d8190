/*
 * Writes which startup image the device uses through a TC_PARAMETER_WRITE of one parameter, and
 * confirms it when the reply echoes that parameter number. A TC_ERROR reply ends the command with
 * ErrorResponse.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetStartupImage : CommandMeltafenMon
    {
        /// <summary>
        /// The enum values are the exact bytes sent: Default is 0xFF, Image0 is 0.
        /// </summary>
        internal enum StartupImages
        {
            Default = 0xff,
            Image0 = 0,
        }

        /// <summary>
        /// Cast to a byte in Send; 0xFF fits a byte without loss.
        /// </summary>
        StartupImages startupImage;

        public CommandMeltafenMonSetStartupImage(uint macAdr, StartupImages startupImage) : base (macAdr)
        {
            this.startupImage = startupImage;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 577; // Parameter number of FlashCtrl8::STARTUP_IMAGE

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 577 is 0x0241, so byte 0 is 0x41 and byte 1 is 0x02.
            parameter[0] = (byte)currentParameter;
            // Default sends 0xFF and Image0 sends 0x00.
            parameter[4] = (byte)startupImage;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// Returns true only for a TC_ERROR reply or a parameter-write reply whose bytes 0–1 match
        /// 577.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE)
            {
                return false;
            }

            // Must stay equal to the number written in Send.
            int currentParameter = 577; // Parameter number of FlashCtrl8::STARTUP_IMAGE

            // A parameter-write reply for another parameter is left for whoever else expects it.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
