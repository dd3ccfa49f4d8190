/*
 * Reads the beacon's tone mode with a parameter-read request whose only payload is parameter id
 * 826 as four little-endian bytes. ReceiveMeltafenMonCommand turns a TC_ERROR reply into
 * ErrorResponse and returns false for any other command or for a reply whose first four bytes do
 * not echo that id. Otherwise it casts the byte after the id to ToneMode and records Success.
 */
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the tone mode of the beacon.
	/// </summary>
	internal class CommandMeltafenMonGetAnalogTone : CommandMeltafenMon
	{
		public TaldaLia.Device.BeaconConfig.ToneMode Tone { get; private set; }

		public CommandMeltafenMonGetAnalogTone( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 826 must equal the constant in ReceiveMeltafenMonCommand, because a reply is
			// only accepted when it echoes this id.
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_TONE_MODE = 826;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_MELTAFEN_TONE_MODE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_MELTAFEN_TONE_MODE = 826;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_MELTAFEN_TONE_MODE )
				return false;

			// Only the single byte at offset 4 is used; any further reply bytes are ignored.
			this.Tone = (ToneMode)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
