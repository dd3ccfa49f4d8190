/*
 * Sends TC_SELF_TEST and stores the answer in one of two result types, chosen by the receiver
 * address. When resultsOnly is set, the parameter is four zero bytes followed by 1; otherwise it
 * is empty. A TC_SELF_TEST reply from any receiver address other than 0xAFAFAFAF fills
 * BeaconSelfTestResult. Otherwise the reply fills TesterSelfTestResult, and the other property is
 * not touched.
 */
using System;
using TaldaLia.Protocol;
using Device = TaldaLia.Device;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonSelfTest.
	/// </summary>
	internal class CommandMeltafenMonSelfTest : CommandMeltafenMon
	{
		private Device.BeaconSelfTestResult beaconSelfTestResult;
		/// <summary>
		/// erlaubt das holen des Beacon SelfTestResultes
		/// </summary>
		public Device.BeaconSelfTestResult BeaconSelfTestResult
		{
			get{	return this.beaconSelfTestResult;	}
		}

		private Device.TesterSelfTestResult testerSelfTestResult;
		/// <summary>
		/// erlaubt das holen des Tester SelfTestResult
		/// </summary>
		public Device.TesterSelfTestResult TesterSelfTestResult
		{
			get{	return this.testerSelfTestResult;	}
		}

		private bool resultsOnly;

		public CommandMeltafenMonSelfTest(uint macAdr, bool resultsOnly)
			: base(macAdr)
		{
			this.resultsOnly = resultsOnly;
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[0];

			if (this.resultsOnly)
			{
				parameter = new byte[5];
				parameter[0] = (byte) 0;
				parameter[1] = (byte) 0;
				parameter[2] = (byte) 0;
				parameter[3] = (byte) 0;
				parameter[4] = (byte) 1;
			}

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_SELF_TEST, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_SELF_TEST)
			{	return false;	}
			
			// prüfen ob wir uns mit einem BEACON unterhalten
			if (ReceiverMacAdr != 0xAFAFAFAF)
			{
				// A beacon reply carries a 32-bit result word at bytes 4–7, read with
				// BitConverter.
				uint param2 = BitConverter.ToUInt32(parameter, 4);
				this.beaconSelfTestResult = new Device.BeaconSelfTestResult(param2);
			}
			else
			{
				// ansonsten haben wir es mit einem Tester zu tun
				byte testerConnectedToDock = parameter[4];
				// For a tester, byte 4 is passed on as is and byte 5 decides the second argument:
				// only the value 1 gives false, so 0 or 2 both give true.
				byte testerCharging = parameter[5];

				if (testerCharging == 1)
				{
					this.testerSelfTestResult = new Device.TesterSelfTestResult(testerConnectedToDock, false);
				}
				else
				{
					this.testerSelfTestResult = new Device.TesterSelfTestResult(testerConnectedToDock, true);
				}
			}

			commandResult = Result.Success;
			
			return true;
		}
	}
}
