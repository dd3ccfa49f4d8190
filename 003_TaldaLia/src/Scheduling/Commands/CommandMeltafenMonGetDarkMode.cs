using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Gets whether the beacon display is operation in normal mode or in
	/// dark mode. In dark mode the display is nearly off.
	/// </summary>
	internal class CommandMeltafenMonGetDarkMode : CommandMeltafenMon
	{
		public Switchs DarkMode { get { return this.darkMode; } }
		private Switchs darkMode;

		public CommandMeltafenMonGetDarkMode( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 832 (0x340) is sent little-endian as 40 03 00 00, and
			// ReceiveMeltafenMonCommand checks the echoed id against the same value.
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_DARK_MODE = 832;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_MELTAFEN_DARK_MODE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_DARK_MODE = 832;

			// TC_ERROR ends the command with ErrorResponse, and darkMode stays at its default.
			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_MELTAFEN_DARK_MODE )
				return false;

			// Only byte 4 is read, and the cast to Switchs does not limit the value.
			this.darkMode = (Switchs)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
