/*
 * Reads the beacon's AutoRevertToSend setting in two steps: Send requests parameter 834 with
 * TC_PARAMETER_READ, and ReceiveMeltafenMonCommand decodes the matching reply into the field
 * behind AutoRevertToSendMode. Returning true marks a reply as handled, either as ErrorResponse
 * for TC_ERROR or as Success after decoding. Returning false means the reply did not belong to
 * this request.
 */
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the AutoRevertToSend mode of the beacon.
	/// </summary>
	internal class CommandMeltafenMonGetAutoRevertToSendMode : CommandMeltafenMon
	{
		public AutoRevertToSend AutoRevertToSendMode { get { return this._autoRevertToSendMode; } }
		/// <summary>
		/// Keeps the enum's default value until a matching reply is decoded.
		/// </summary>
		private AutoRevertToSend _autoRevertToSendMode;

		public CommandMeltafenMonGetAutoRevertToSendMode( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 834 has to match the constant in ReceiveMeltafenMonCommand, or the echoed
			// reply is rejected.
			const uint MELTAFEN_COMMAND_PAR_AUTO_REVERT_TO_SEND= 834;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_AUTO_REVERT_TO_SEND, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_AUTO_REVERT_TO_SEND = 834;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			// Send writes id 834 as 42 03 00 00, and a reply is claimed only when it starts with
			// those same four bytes.
			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_AUTO_REVERT_TO_SEND )
				return false;

			this._autoRevertToSendMode = (AutoRevertToSend)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
