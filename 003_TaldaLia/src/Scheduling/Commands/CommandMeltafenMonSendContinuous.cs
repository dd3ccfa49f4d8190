/*
 * Sends TC_SEND_CONTINUOUS with four zero parameter bytes to the receiver. A TC_ERROR reply gives
 * ErrorResponse and the TC_SEND_CONTINUOUS echo gives Success, and both return true. Other codes
 * return false without changing commandResult, and the reply's parameter bytes are ignored.
 */
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonSendContinuous.
	/// </summary>
	internal class CommandMeltafenMonSendContinuous : CommandMeltafenMon
	{

		public CommandMeltafenMonSendContinuous(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_SEND_CONTINUOUS, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_SEND_CONTINUOUS)
			{	return false;	}

			commandResult = Result.Success;

			return true;
		}
	}
}
