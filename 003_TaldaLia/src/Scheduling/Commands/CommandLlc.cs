using TaldaLia.FTDI;
using TaldaLia.Protocol;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Base class for the transfer messages sent to a device as LLC messages; the device answers
   /// with the acknowledge message type.
   /// </summary>
   abstract class CommandLlc: Command {
      protected CommandLlc(uint macAddr) : base(macAddr, Options.None) {
      }

      protected Result SendLlc(LlcProtocol.LlcMessageTypes messageType, byte[] data) {
         return LlcProtocol.Instance().Send(FtdiDriver.Instance(), MacAddr, messageType, data, (byte)data.Length, false) ? Result.Success : Result.ErrorClosed;
      }
   }
}
