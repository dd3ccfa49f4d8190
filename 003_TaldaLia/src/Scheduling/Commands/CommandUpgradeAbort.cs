using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Aborts a firmware upgrade over W-Link. The message has no acknowledge.
    /// </summary>
    class CommandUpgradeAbort : CommandLlc
    {
        public CommandUpgradeAbort(uint macAdr)
            : base(macAdr)
        {
            Option |= Options.NoResponse;
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.UpgradeAbort, new byte[0]);
        }
    }
}
