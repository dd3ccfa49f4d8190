/*
 * Reads the beacon's group test type via parameter 548, sent as 24 02 00 00 in a TC_PARAMETER_READ
 * request. ReceiveMeltafenMonCommand returns true for TC_ERROR with ErrorResponse, and for a read
 * reply that echoes 548, storing its fifth byte as a GroupTestTypes value with Success; every
 * other reply returns false.
 */
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Gets whether the test with multiple beacons should be in differnt or syncronous mode.
	/// </summary>
	internal class CommandMeltafenMonGetGroupTestType : CommandMeltafenMon
	{
		public GroupTestTypes GroupTestType { get { return this.groupTestType; } }
		private GroupTestTypes groupTestType;

		public CommandMeltafenMonGetGroupTestType( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Must equal the constant in ReceiveMeltafenMonCommand, since replies are matched on
			// this id.
			const uint MELTAFEN_COMMAND_PAR_GRP_TEST_TYPE = 548;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_GRP_TEST_TYPE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_GRP_TEST_TYPE = 548;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_GRP_TEST_TYPE )
				return false;

			// Only one byte is decoded, so the stored value lies between 0 and 255.
			this.groupTestType = (GroupTestTypes)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
