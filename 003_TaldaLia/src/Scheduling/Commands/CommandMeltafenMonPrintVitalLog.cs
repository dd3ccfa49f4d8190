/*
 * Requests the vital log and gathers its entries into BeaconVitalLogList over several
 * TC_PRINT_VITAL_LOG frames. Send sends the command with an empty parameter. Every answer frame
 * with a nonzero parameterLength is decoded into one BeaconVitalLog and returns false with
 * Result.None. An empty frame finishes the request with Success, and TC_ERROR ends it with
 * ErrorResponse.
 */
using System;
using Device = TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonPrintVitalLog.
	/// </summary>
	internal class CommandMeltafenMonPrintVitalLog : CommandMeltafenMon
	{
		/// <summary>
		/// Filled across all frames of one request; the getter hands out this same list, not a
		/// copy.
		/// </summary>
		private Device.BeaconVitalLogList beaconVitalLogList;
		public Device.BeaconVitalLogList BeaconVitalLogList
		{
			get
			{
				return this.beaconVitalLogList;
			}
		}

		public CommandMeltafenMonPrintVitalLog(uint macAdr) : base(macAdr)
		{
			this.beaconVitalLogList = new Device.BeaconVitalLogList();
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[0];

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PRINT_VITAL_LOG, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PRINT_VITAL_LOG)
			{	return false;	}

			if (parameterLength > 0)
			{
                // Kodierung des Byte-Array:

                //	parameter[0]-parameter[3]	timeOnDay
                //	parameter[4]-parameter[7]	quiet
                //	parameter[8]-parameter[11]	life
                //	parameter[12]-parameter[15]	timerOn

				uint nr_quiet_seconds	= BitConverter.ToUInt32(parameter,  4)	;
				uint nr_life_seconds	= BitConverter.ToUInt32(parameter,  8)	;
				uint nr_timer_on_seconds= BitConverter.ToUInt32(parameter, 12)	;

				// The first three fields are seconds turned into TimeSpans, so 90061 becomes 1 day
				// 1 h 1 min 1 s; the timer-on field stays a raw second count.
				Device.BeaconVitalLog beaconVitalLog = new Device.BeaconVitalLog(
					new TimeSpan(0, 0, 
					(int) BitConverter.ToUInt32(parameter, 0) ),
					new TimeSpan(0, 0, (int) nr_quiet_seconds),
					new TimeSpan(0, 0, (int) nr_life_seconds),
					nr_timer_on_seconds);

				// falls nur ein platzhalter mitgesendet worden ist, d.h. bei BHU-Beacons.
				if(parameterLength != 5)
				{
					// A frame of exactly five bytes is answered like any other entry frame but
					// adds nothing to the list.
					this.beaconVitalLogList.Add(beaconVitalLog);
				}

				commandResult = Result.None;
				return false;
			}
			else
			{
                // Vital Log Request fertig empfangen
				commandResult = Result.Success;
				return true;
			}
		}
	}
}
