/*
 * Queries the compass state of a beacon through parameter 352: Send puts the id into a 4-byte
 * little-endian payload for TC_PARAMETER_READ, and the reply handler accepts only TC_ERROR or a
 * read reply echoing that id. A TC_ERROR reply sets ErrorResponse, while a matching read reply
 * stores byte 4 as a CompassStates value and sets Success.
 */
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get whether the compass id measuring.
	/// </summary>
	internal class CommandMeltafenMonGetCompassState : CommandMeltafenMon
	{
		public CompassStates CompassState { get { return this.compassState; } }
		/// <summary>
		/// Filled only by a matching read reply; an error reply leaves it at the enum default.
		/// </summary>
		private CompassStates compassState;

		public CommandMeltafenMonGetCompassState( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 352 (0x160) is sent as 60 01 00 00 and must stay equal to the constant
			// in ReceiveMeltafenMonCommand.
			const uint MELTAFEN_COMMAND_PAR_COMPASS_CALIBRATION_STATE = 352;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_COMPASS_CALIBRATION_STATE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_COMPASS_CALIBRATION_STATE = 352;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			// Replies for other parameters return false and leave commandResult untouched.
			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_COMPASS_CALIBRATION_STATE )
				return false;

			this.compassState = (CompassStates)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
