/*
 * Reads the licence of a dongle addressed as MAC zero. Send requests parameter 2560 with
 * TC_PARAMETER_READ, the four reply bytes after the id are read big-endian as a dongle type code,
 * and DongleType2Licence maps that code to a LicenceTypes value. The constructor refuses any other
 * address, and an unrecognised code still ends the command with Success but yields LicenceUnknown.
 */
using System;
using TaldaLia.Auxiliary;
using static TaldaLia.Device.Dongle;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Read the licence of the dongle.
	/// </summary>
	internal class CommandMeltafenMonGetLicence : CommandMeltafenMon
	{
		public LicenceTypes Licence { get { return this.licence; } }
		/// <summary>
		/// LicenceUnknown is the value both before any reply and after an error reply.
		/// </summary>
		private LicenceTypes licence = LicenceTypes.LicenceUnknown;


		/// <summary>
		/// Constructor.
		///	HAS TO be a dongle.
		/// </summary>
		public CommandMeltafenMonGetLicence( uint macAdr )
			: base( macAdr )
		{
			// uint.MinValue is 0, so constructing this command for any non-zero address throws.
			if( macAdr != uint.MinValue )
				throw new Exception( "licence is only available in dongles not an beacon!" );
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_PAR_LICENCE = 2560;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_LICENCE, parameterToAppend, 0 );
			
			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		/// <summary>
		/// Receive the command answer.
		/// </summary>
		/// <param name="meltafenMonCommand"></param>
		/// <param name="parameter"></param>
		/// <param name="parameterLength"></param>
		/// <returns>true if the answer was received.</returns>
		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			uint dongleType = uint.MinValue;

			const uint MELTAFEN_COMMAND_PAR_LICENCE = 2560;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_LICENCE )
				return false;

			// Read big-endian, while the id before it is little-endian.
			dongleType = ByteArrayHelper.ReadUInt32BigEndian( parameter, 4 );

			// The mapped value replaces licence even when it is LicenceUnknown.
			licence = DongleType2Licence( dongleType ); 

			this.commandResult = Result.Success;
			return true;
		}


		/// <summary>
		/// Only exact matches count: a code differing from a constant in a single bit falls to the
		/// default case.
		/// </summary>
		LicenceTypes DongleType2Licence( uint dongleType )
		{
			const uint MELTAFEN_DONGLE_TYPE_DEVELOPMENT = 0x35A61F09;
			const uint MELTAFEN_DONGLE_TYPE_SERVICE = 0xAD71F9C7;
			const uint MELTAFEN_DONGLE_TYPE_ORGANIZATION = 0x41F17090;
			const uint MELTAFEN_DONGLE_TYPE_ORGANIZATION_PLUS = 0x37EFD219;

			switch( dongleType )
			{
				case MELTAFEN_DONGLE_TYPE_DEVELOPMENT:
					return LicenceTypes.Development;

				case MELTAFEN_DONGLE_TYPE_ORGANIZATION:
					return LicenceTypes.Organization;

				case MELTAFEN_DONGLE_TYPE_ORGANIZATION_PLUS:
					return LicenceTypes.OrganizationPlus;

				case MELTAFEN_DONGLE_TYPE_SERVICE:
					return LicenceTypes.Service;

				default:
					return LicenceTypes.LicenceUnknown;
			}
		}
	}
}
