using TaldaLia.FTDI;
using TaldaLia.Protocol;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Base class for commands directed to the dongle over the dongle command protocol; the
   /// dongle answers with the echo of the command code or DC_ERROR.
   /// </summary>
   abstract class CommandDC: Command {
      protected CommandDC() : base(MeltafenMonProtocol.MacAddressDongle, Options.None) {
      }

      protected Result SendDongleCommand(DongleCommandProtocol.DC_COMMAND command, byte[] parameter, byte parameterLength) {
         return DongleCommandProtocol.Instance().Send(FtdiDriver.Instance(), command, parameter, parameterLength) ? Result.Success : Result.ErrorClosed;
      }
   }
}
