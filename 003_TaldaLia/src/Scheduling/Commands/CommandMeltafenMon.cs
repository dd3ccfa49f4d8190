using TaldaLia.Communication;
using TaldaLia.Protocol;


namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Base class for commands directed to the Beacon
    /// </summary>
    abstract class CommandMeltafenMon : Command
    {
        /// <summary>
        /// Alias of the base MacAddr.
        /// </summary>
        public uint ReceiverMacAdr
        {
            get { return MacAddr; }
        }

        /// <summary>
        /// Uses Options.None; subclasses add flags such as NoResponse themselves.
        /// </summary>
        protected CommandMeltafenMon(uint macAdr) : this(macAdr, Options.None)
        {
        }

        protected CommandMeltafenMon(uint macAdr, Options option) : base(macAdr, option)
        {
        }
    }
}
