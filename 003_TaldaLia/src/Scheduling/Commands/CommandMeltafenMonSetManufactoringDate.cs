/*
 * Writes a manufacturing date to a device: the constructor stores the date, and Send builds a
 * 12-byte TC_PARAMETER_WRITE payload of id 5 followed by eight ASCII digits DDMMYYYY. This is the
 * same layout that CommandMeltafenMonGetManufactoringDate parses. The reply handler treats
 * TC_ERROR as ErrorResponse and a TC_PARAMETER_WRITE reply whose first two bytes echo the id as
 * Success.
 */
using System;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Set manufactoring date.
	/// </summary>
	internal class CommandMeltafenMonSetManufactoringDate : CommandMeltafenMon
	{
		private System.DateTime beaconManufactoringDate;


		public CommandMeltafenMonSetManufactoringDate( uint macAdr, DateTime beaconManufactoringDate )
			: base( macAdr )
		{
			this.beaconManufactoringDate = beaconManufactoringDate;
		}


		protected override Result Send()
		{
			byte[] parBuffer = new byte[ 12 ];
			const int MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE = 5;

			// The id is written by hand in little-endian order, giving 05 00 00 00 in bytes 0 to
			// 3.
			parBuffer[ 3 ] = 0;
			parBuffer[ 2 ] = 0;
			parBuffer[ 1 ] = (byte)( MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE >> 8 );
			parBuffer[ 0 ] = (byte)( MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE );

			int val = beaconManufactoringDate.Day;
			parBuffer[ 4 ] = (byte)( '0' + ( val / 10 ) );
			parBuffer[ 5 ] = (byte)( '0' + ( val % 10 ) );

			val = beaconManufactoringDate.Month;
			parBuffer[ 6 ] = (byte)( '0' + ( val / 10 ) );
			parBuffer[ 7 ] = (byte)( '0' + ( val % 10 ) );

			val = beaconManufactoringDate.Year;
			// Year 1234 becomes '1' '2' '3' '4': each step isolates one decimal digit, and years
			// below 1000 get leading zeros.
			parBuffer[ 8 ] = (byte)( '0' + ( val / 1000 ) );
			parBuffer[ 9 ] = (byte)( '0' + ( val % 1000 / 100 ) );
			parBuffer[ 10 ] = (byte)( '0' + ( val % 100 / 10 ) );
			parBuffer[ 11 ] = (byte)( '0' + ( val % 10 ) );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parBuffer );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const int MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE = 5;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE )
				return false;

			// Only the low two bytes of the echoed id are compared; the reply is not checked for
			// the date itself.
			if( parameter[ 0 ] != (byte)( MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE ) || parameter[ 1 ] != (byte)( MELTAFEN_COMMAND_SET_PAR_MANUFACTURING_DATE >> 8 ) )
				return false;

			this.commandResult = Result.Success;
			return true;
		}
	}
}
