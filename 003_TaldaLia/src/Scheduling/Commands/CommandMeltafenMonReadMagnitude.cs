/*
 * Fetches two 16-bit readings, Magnitude and MaxMagnitude, with TC_READ_MAGNITUDE. Send passes
 * four zero bytes. The reply holds Magnitude in bytes 4–5 and MaxMagnitude in bytes 6–7, both
 * little-endian, and Success is set only after both are stored.
 */
using TaldaLia.Protocol;
using TaldaLia.Auxiliary;


namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Liefert die Magnitude.
	/// </summary>
	internal class CommandMeltafenMonReadMagnitude : CommandMeltafenMon
	{
		/// <summary>
		/// Stays 0 until a TC_READ_MAGNITUDE reply has been processed.
		/// </summary>
		private ushort magnitude;
		public ushort Magnitude
		{
			get
			{	return this.magnitude;	}
		}

		private ushort maxMagnitude;
		public ushort MaxMagnitude
		{
			get
			{	return this.maxMagnitude;	}
		}

		public CommandMeltafenMonReadMagnitude(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_MAGNITUDE, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_MAGNITUDE)
			{	return false;	}

			this.magnitude    = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 4);
			// For example, the bytes 0xE8 0x03 at offset 6 give 1000.
			this.maxMagnitude = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 6);
			
			commandResult = Result.Success;

			return true;
		}
	}
}
