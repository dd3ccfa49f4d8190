using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Pings all devices in range (broadcast), so that they announce themselves to the dongle.
    /// No answer is awaited.
    /// </summary>
    class CommandPing : CommandLlc
    {
        public CommandPing()
            : base(MeltafenMonProtocol.MacAddressBroadcast)
        {
            Option |= Options.NoResponse;
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.PingReq, new byte[0]);
        }
    }
}
