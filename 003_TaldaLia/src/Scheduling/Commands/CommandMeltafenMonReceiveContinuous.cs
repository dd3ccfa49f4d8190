/*
 * Switches the device into continuous reception on one antenna axis with a chosen gain. The axis
 * picks the command code, which is TC_RECEIVE_X, TC_RECEIVE_Y or TC_RECEIVE_Z. The gain travels as
 * byte 4 of a five-byte parameter. ReceiveMeltafenMonCommand applies the same axis mapping, so
 * only the echo of the code that was sent yields Success.
 */
using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonReceiveContinuous.
	/// </summary>
	internal class CommandMeltafenMonReceiveContinuous : CommandMeltafenMon
	{
		/// <summary>
		/// gibt die Empfangs-Antennenrichtung an
		/// </summary>
		internal enum AntennaDirections
		{
			AntennaX = 0,
			AntennaY,
			AntennaZ,
		}

		/// <summary>
		/// Gain0 to Gain8 are 0 to 8 and go unchanged into the parameter byte, so Gain5 is sent as
		/// 5.
		/// </summary>
		internal enum RxGains
		{
			Gain0 = 0,
			Gain1,
			Gain2,
			Gain3,
			Gain4,
			Gain5,
			Gain6,
			Gain7,
			Gain8
		}

		private AntennaDirections antennaDirection;
		private RxGains rxGain;

		public CommandMeltafenMonReceiveContinuous(uint macAdr, AntennaDirections antennaDirection, RxGains rxGain) : base(macAdr)
		{
			this.antennaDirection = antennaDirection;
			this.rxGain = rxGain;
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[5];
			parameter[4] = (byte) this.rxGain;

			switch(this.antennaDirection)
			{
				case AntennaDirections.AntennaX :	return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_X, parameter);					
				case AntennaDirections.AntennaY :	return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_Y, parameter);
				case AntennaDirections.AntennaZ :	return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_Z, parameter);
				// Reached only when antennaDirection holds a number outside 0–2 that was cast into
				// the enum.
				default:							throw new Exception("illigal AntennaDirection -> CommandMeltafenMonReceiveContinuous.Send() ");
			}
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}
			

			switch(this.antennaDirection)
			{
				// A reply for a different axis, such as TC_RECEIVE_Y while X was requested,
				// returns false and leaves commandResult unchanged.
				case AntennaDirections.AntennaX:
					if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_X)
					{	return false;	}
					break;

				case AntennaDirections.AntennaY:
					if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_Y)
					{	return false;	}
					break;

				case AntennaDirections.AntennaZ:
					if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RECEIVE_Z)
					{	return false;	}
					break;
				default:
					throw new Exception("illigal AntennaDirection -> CommandMeltafenMonReceiveContinuous.Send() ");
			}

			commandResult = Result.Success;
			
			return true;
		}
	}
}
