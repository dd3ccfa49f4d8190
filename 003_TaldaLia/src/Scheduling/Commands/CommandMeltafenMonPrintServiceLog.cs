/*
 * Requests the device's service log and collects it entry by entry into BeaconServiceLogList. Send
 * issues TC_PRINT_SERVICE_LOG with no parameter bytes. Each TC_PRINT_SERVICE_LOG frame with a
 * nonzero parameterLength carries one entry, which is decoded and appended while the method
 * returns false with Result.None. A frame with parameterLength zero sets Success, and TC_ERROR
 * sets ErrorResponse.
 */
using System;
using Device = TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonPrintServiceLog.
	/// </summary>
	internal class CommandMeltafenMonPrintServiceLog : CommandMeltafenMon
	{
		/// <summary>
		/// Created once in the constructor and only appended to, so entries from every frame of one
		/// request accumulate here in arrival order.
		/// </summary>
		private Device.BeaconServiceLogList beaconServiceLogList;
		public Device.BeaconServiceLogList BeaconServiceLogList
		{
			get
			{	return this.beaconServiceLogList;	}
		}

		public CommandMeltafenMonPrintServiceLog(uint macAdr) : base(macAdr)
		{
			this.beaconServiceLogList = new Device.BeaconServiceLogList();
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[0];
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PRINT_SERVICE_LOG, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PRINT_SERVICE_LOG)
			{	return false;	}

			if (parameterLength > 0)
			{
				// Kodierung des Byte-Array:

				//	parameter[0]-parameter[3]	Zeit in Sekunden
				//	parameter[4]-parameter[5]	dateDay (ascii)
				//	parameter[6]-parameter[7]	dateMonth (ascii)
				//	parameter[8]-parameter[11]	dateYear (ascii)
				//	parameter[12]-parameter[15]	self test result
				//	parameter[16]-parameter[17]	num_handover_detected
				//	parameter[18]-parameter[19]	num_forced_dt

				Device.BeaconServiceLog beaconServiceLog;
				DateTime date;
				Device.BeaconSelfTestResult selfTestResult;
				uint nr_num_handover_detected, nr_num_forced;
	
				// Each date byte is an ASCII digit; subtracting '0' and weighting by position
				// turns the bytes '1','2' into 12.
				int day   = (((int)(parameter[ 4]-'0'))*10) + ((int)(parameter[ 5]-'0'));
				int month = (((int)(parameter[ 6]-'0'))*10) + ((int)(parameter[ 7]-'0'));
				int year  = (((int)(parameter[ 8]-'0'))*1000) + (((int)(parameter[ 9]-'0'))*100) + (((int)(parameter[10]-'0'))*10) + ((int)(parameter[11]-'0'));

				try
				{
					// A year of zero or below, for example four '0' digits, drops this frame's
					// entry and returns false without touching commandResult.
					if(year <= 0)
					{	return false;	}

					date = new DateTime(year, month, day);

					selfTestResult = new Device.BeaconSelfTestResult(BitConverter.ToUInt32(parameter, 12));
					nr_num_handover_detected = BitConverter.ToUInt16(parameter, 16);
					nr_num_forced = BitConverter.ToUInt16(parameter, 18);

					// The time field is whole seconds, so 3725 becomes 1 h 2 min 5 s.
					beaconServiceLog = new Device.BeaconServiceLog(
						new TimeSpan(0, 0, (int) BitConverter.ToUInt32(parameter, 0)),
						date, selfTestResult, (ushort) nr_num_handover_detected,
						(ushort) nr_num_forced);

					// An impossible day or month makes the DateTime constructor throw; the empty
					// catch swallows it, so that entry is skipped and the frame is still answered
					// with None and false.
					beaconServiceLogList.Add(beaconServiceLog);
				}
				catch(Exception)
				{
				}
				
				commandResult = Result.None;
				return false;
			}
			else
			{
				// Service Log Request fertig empfangen
				commandResult = Result.Success;
				return true;
			}
		}
	}
}
