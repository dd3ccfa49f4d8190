/*
 * Reads the device RX time counter: Send requests parameter 547 with TC_PARAMETER_READ, and
 * ReceiveMeltafenMonCommand takes the four bytes after the echoed id as a big-endian unsigned
 * value. The id is little-endian while the value is read big-endian, so the two halves of the
 * reply use opposite byte orders.
 */
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	///	Get the RX time of the device.
	/// </summary>
	internal class CommandMeltafenMonGetDeviceRxTime : CommandMeltafenMon
	{
		public uint DeviceRxTime { get { return this.deviceRxTime; } }
		private uint deviceRxTime;


		/// <summary>
		/// Constructor.
		/// </summary>
		public CommandMeltafenMonGetDeviceRxTime( uint macAdr )
			: base( macAdr )
		{
			// Zero is what DeviceRxTime reports if no matching reply is decoded, for example after
			// a TC_ERROR reply.
			this.deviceRxTime = 0;
		}


		protected override Result Send()
		{
			// Parameter id 547 (0x223) is sent as 23 02 00 00 and must match the constant in
			// ReceiveMeltafenMonCommand.
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_RADIO_OPERATION_TIME = 547;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_MELTAFEN_RADIO_OPERATION_TIME, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_RADIO_OPERATION_TIME = 547;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_MELTAFEN_RADIO_OPERATION_TIME )
				return false;

			// Bytes 00 00 01 2C at offsets 4 to 7 give 300.
			this.deviceRxTime = ByteArrayHelper.ReadUInt32BigEndian( parameter, 4 );

			this.commandResult = Result.Success;
			return true;
		}
	}
}
