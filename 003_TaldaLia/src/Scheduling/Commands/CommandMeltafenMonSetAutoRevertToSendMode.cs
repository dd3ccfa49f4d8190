/*
 * Writes parameter 834 with an AutoRevertToSend value through TC_PARAMETER_WRITE. The request is
 * the id in little-endian bytes 0–3 followed by the value as byte 4. A TC_PARAMETER_WRITE reply
 * whose first two bytes equal the id's low two bytes gives Success, and TC_ERROR gives
 * ErrorResponse.
 */
using System;
using TaldaLia.Protocol;
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;


namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonSetAutoRevertToSendMode.
	/// </summary>
	internal class CommandMeltafenMonSetAutoRevertToSendMode : CommandMeltafenMon
	{
		private AutoRevertToSend _autoRevertToSendMode;

		/// <summary>
		/// Konstruktor to write parameter
		/// </summary>
		/// <param name="macAdr"></param>
		/// <param name="autoRevertToSendMode"></param>
		public CommandMeltafenMonSetAutoRevertToSendMode(uint macAdr, AutoRevertToSend autoRevertToSendMode) : base(macAdr)
		{
			_autoRevertToSendMode = autoRevertToSendMode;
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[5];

			int parameterId = 834;

			parameter[3] = 0;							// parameterID (4 Byte)
			parameter[2] = 0;
			parameter[1] = (byte) (parameterId >>  8);
			// 834 is 0x342, so the request starts 0x42, 0x03, 0, 0.
			parameter[0] = (byte) (parameterId >>  0);

			parameter[4] = (byte)_autoRevertToSendMode;	// Value 

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);
		}
		
		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE)
			{	return false;	}

			int parameterId = 834;

			// An echo for a different parameter id returns false and leaves commandResult
			// unchanged. The echoed value byte is not checked.
			if (parameter[0] != ((byte) parameterId) || parameter[1] != ((byte) (parameterId >> 8)))
			{	return false;	}

			commandResult = Result.Success;

			return true;
		}
	}
}
