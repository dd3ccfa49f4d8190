/*
 * Asks for a beacon self-test result through TC_CONTROL_COMMAND with a fixed four-byte parameter.
 * The first four bytes of the TC_CONTROL_COMMAND reply become BeaconSelfTestResult. An empty reply
 * is treated like TC_ERROR and sets ErrorResponse.
 */
using System;
using TaldaLia.Protocol;
using Device = TaldaLia.Device;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonSelfTestResult.
	/// </summary>
	internal class CommandMeltafenMonSelfTestResult : CommandMeltafenMon
	{
		private Device.BeaconSelfTestResult beaconSelfTestResult;
		public Device.BeaconSelfTestResult BeaconSelfTestResult
		{
			get
			{	return this.beaconSelfTestResult;	}
		}

		public CommandMeltafenMonSelfTestResult(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			parameter[0] = 1;
			parameter[1] = 223;
			parameter[2] = 0;
			parameter[3] = 0;

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND)
			{	return false;	}

			// A reply with parameterLength zero carries no result word, so it counts as an error
			// response rather than being decoded.
			if(parameterLength == 0)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			// wir liefern hier als einzigen Wert BeaconSelfTest
			uint param2 = BitConverter.ToUInt32(parameter, 0);

			// Unlike the TC_SELF_TEST reply, the result word here starts at offset 0, not 4.
			this.beaconSelfTestResult = new Device.BeaconSelfTestResult(param2);
			commandResult = Result.Success;

			return true;
		}
	}
}
