using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonReset.
	/// </summary>
	internal class CommandMeltafenMonReset : CommandMeltafenMon
	{
		/// <summary>
		/// This command is built with NoResponse and has no ReceiveMeltafenMonCommand override. The
		/// request has no parameter bytes.
		/// </summary>
		public CommandMeltafenMonReset(uint macAdr)
			: base(macAdr, Command.Options.NoResponse)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[0];
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET, parameter);
		}
	}
}
