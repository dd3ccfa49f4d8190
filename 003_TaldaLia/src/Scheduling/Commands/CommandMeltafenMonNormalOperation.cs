/*
 * Sends TC_NORMAL_OPERATION with four zero parameter bytes to the receiver address. A TC_ERROR
 * reply sets ErrorResponse and a matching TC_NORMAL_OPERATION echo sets Success, and both return
 * true. Any other command code returns false and leaves commandResult as it was.
 */
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonNormalOperation.
	/// </summary>
	internal class CommandMeltafenMonNormalOperation : CommandMeltafenMon
	{
		public CommandMeltafenMonNormalOperation(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_NORMAL_OPERATION, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_NORMAL_OPERATION)
			{	return false;	}

			commandResult = Result.Success;
			
			return true;
		}
	}
}
