using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Gets the up time of the beacon (in minutes). This counter does not stop if the
	/// beacon is shutting down doe to inactivity.
	/// </summary>
	internal class CommandMeltafenMonGetDeviceLifeTime : CommandMeltafenMon
	{
		public uint DeviceLifeTime { get { return this.deviceLifeTime; } }
		private uint deviceLifeTime;

		public CommandMeltafenMonGetDeviceLifeTime( uint macAdr )
			: base( macAdr )
		{
			// DeviceLifeTime stays zero when the beacon answers with TC_ERROR.
			this.deviceLifeTime = 0;
		}


		protected override Result Send()
		{
			// Parameter id 545 (0x221) is sent as 21 02 00 00 and must match the constant in
			// ReceiveMeltafenMonCommand.
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_DEVICE_LIFE_TIME = 545;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_MELTAFEN_DEVICE_LIFE_TIME, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_DEVICE_LIFE_TIME = 545;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			// The echoed id is read little-endian, the same way the request wrote it.
			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_MELTAFEN_DEVICE_LIFE_TIME )
				return false;

			// The value is read big-endian from bytes 4 to 7, unlike the id, so 00 00 01 2C gives
			// 300 minutes.
			this.deviceLifeTime = ByteArrayHelper.ReadUInt32BigEndian( parameter, 4 );

			this.commandResult = Result.Success;
			return true;
		}
	}
}
