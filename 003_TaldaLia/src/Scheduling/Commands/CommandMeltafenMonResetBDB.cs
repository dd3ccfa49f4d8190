/*
 * Sends TC_RESET_BDB with four zero parameter bytes. A TC_ERROR reply yields ErrorResponse and the
 * TC_RESET_BDB echo yields Success, and either returns true. Any other code returns false and
 * leaves commandResult unchanged. The reply's parameter bytes are not read.
 */
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonResetBDB.
	/// </summary>
	internal class CommandMeltafenMonResetBDB : CommandMeltafenMon
	{
		public CommandMeltafenMonResetBDB(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_BDB, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_BDB)
			{	return false;	}

			commandResult = Result.Success;

			return true;
		}
	}
}
