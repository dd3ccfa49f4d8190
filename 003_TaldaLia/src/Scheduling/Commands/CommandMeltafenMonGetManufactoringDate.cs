/*
 * Reads a beacon's manufacturing date via parameter id 5 and TC_PARAMETER_READ. After the 4-byte
 * id, the reply holds the date as eight ASCII digits in day, month, year order. These are
 * converted arithmetically and passed to DateTime. A reply that decodes to an impossible date
 * still ends with Success, but sets BeaconManufactoringDateFaulty instead of updating the date.
 */
using System;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get manufactoring date.
	/// </summary>
	internal class CommandMeltafenMonGetManufactoringDate : CommandMeltafenMon
	{
		public System.DateTime BeaconManufactoringDate { get { return this.beaconManufactoringDate; } }
		private System.DateTime beaconManufactoringDate;
		/// <summary>
		/// Check this flag after a Success result; when it is true, BeaconManufactoringDate still
		/// holds its earlier value.
		/// </summary>
		public bool BeaconManufactoringDateFaulty { get { return this.beaconManufactoringDateFaulty; } }
		private bool beaconManufactoringDateFaulty;

		public CommandMeltafenMonGetManufactoringDate( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_READ_PAR_MANUFACTURING_DATE = 5;

			byte[] parameterToAppend = new byte[ 4 ];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_READ_PAR_MANUFACTURING_DATE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_READ_PAR_MANUFACTURING_DATE = 5;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || MELTAFEN_COMMAND_READ_PAR_MANUFACTURING_DATE != ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) )
				return false;

			// Each digit is its byte minus '0', so bytes '0' '7' give day 7; a non-digit byte
			// produces an out-of-range number rather than an exception here.
			int day = ( ( parameter[ 4 ] - '0' ) * 10 + ( parameter[ 5 ] - '0' ) );
			int month = ( ( parameter[ 6 ] - '0' ) * 10 + ( parameter[ 7 ] - '0' ) );
			int year = ( parameter[ 8 ] - '0' ) * 1000 + ( parameter[ 9 ] - '0' ) * 100 + ( parameter[ 10 ] - '0' ) * 10 + ( parameter[ 11 ] - '0' );

			try
			{
				// DateTime throws for values such as month 13 or day 31 in a 30-day month, and the
				// catch turns that into the faulty flag.
				beaconManufactoringDate = new DateTime( year, month, day );
				beaconManufactoringDateFaulty = false;
			}
			catch
			{
				beaconManufactoringDateFaulty = true;
			}

			this.commandResult = Result.Success;
			return true;
		}
	}
}
