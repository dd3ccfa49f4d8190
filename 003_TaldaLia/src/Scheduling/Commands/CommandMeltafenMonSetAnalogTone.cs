/*
 * Writes configuration parameter 826 with a ToneMode value via TC_PARAMETER_WRITE. Send lays out
 * the id little-endian in bytes 0–3 and puts the value in byte 4. The reply counts as Success only
 * when it is a TC_PARAMETER_WRITE whose first two bytes match the id.
 */
using System;
using TaldaLia.Protocol;
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;


namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonSetAnalogTone.
	/// </summary>
	internal class CommandMeltafenMonSetAnalogTone : CommandMeltafenMon
	{
		private ToneMode tone;

		/// <summary>
		/// Konstruktor to write parameter
		/// </summary>
		/// <param name="macAdr"></param>
		/// <param name="tone"></param>
		public CommandMeltafenMonSetAnalogTone(uint macAdr, ToneMode tone) : base(macAdr)
		{
			this.tone = tone;
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[5];

			int parameterId = 826;

			parameter[3] = 0;							// parameterID (4 Byte)
			parameter[2] = 0;
			parameter[1] = (byte) (parameterId >>  8);
			// 826 is 0x33A, so bytes 0 to 3 are 0x3A, 0x03, 0, 0, and byte 4 is the tone number.
			parameter[0] = (byte) (parameterId >>  0);

			parameter[4] = (byte)this.tone;				// Value 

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

			int parameterId = 826;

			// Only the two low id bytes are compared. A write echo for another id returns false
			// and leaves commandResult unchanged.
			if (parameter[0] != ((byte) parameterId) || parameter[1] != ((byte) (parameterId >> 8)))
			{	return false;	}

			commandResult = Result.Success;

			return true;
		}
	}
}
