using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Gets whether the Mode GrpTest is active or not.
	/// If mode GetTest is active the beacon will answer to tests on grouplevel and
	/// not to tests addressed to the beacon.
	/// </summary>
	internal class CommandMeltafenMonGetGroupTestMode : CommandMeltafenMon
	{
		public GroupTestModes GroupTestMode { get { return this.groupTestMode; } }
		private GroupTestModes groupTestMode;

		public CommandMeltafenMonGetGroupTestMode( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_PAR_GRP_TEST_MODE = 810;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_GRP_TEST_MODE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_GRP_TEST_MODE = 810;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_GRP_TEST_MODE )
				return false;

			this.groupTestMode = (GroupTestModes)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
