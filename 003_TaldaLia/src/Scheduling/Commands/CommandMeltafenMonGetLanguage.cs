/*
 * Requests parameter 816 (sent as 30 03 00 00) with TC_PARAMETER_READ and decodes the reply byte
 * after the echoed id as a Languages value.
 */
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the language mode of the beacon.
	/// </summary>
	internal class CommandMeltafenMonGetLanguage : CommandMeltafenMon
	{
		public Languages Language { get { return this.language; } }
		/// <summary>
		/// Keeps the enum default until a matching read reply arrives, so it is unchanged when the
		/// beacon answers with TC_ERROR.
		/// </summary>
		private Languages language;

		public CommandMeltafenMonGetLanguage( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_LANGUAGE = 816;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_MELTAFEN_LANGUAGE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_LANGUAGE = 816;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			// The first four reply bytes must be the little-endian 816 written by Send; otherwise
			// the reply belongs to another request and false is returned without touching
			// commandResult.
			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_MELTAFEN_LANGUAGE )
				return false;

			this.language = (Languages)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
