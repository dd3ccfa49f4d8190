/*
 * Reads the device serial number as text: Send requests parameter id 2 (payload 02 00 00 00) with
 * TC_PARAMETER_READ. The matching reply carries the serial in the ten bytes after the 4-byte id,
 * decoded as ASCII with trailing NUL padding removed.
 */
using System;
using System.Text;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the device serial number.
	/// </summary>
	internal class CommandMeltafenMonGetDeviceNb : CommandMeltafenMon
	{
		public string DeviceNb { get { return this.deviceNb; } }
		/// <summary>
		/// Stays null until a matching reply arrives, so DeviceNb is null after an error reply.
		/// </summary>
		string deviceNb;

		
		/// <summary>
		/// Constructor.
		/// </summary>
		public CommandMeltafenMonGetDeviceNb( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_READ_PAR_SERIAL_NO = 2;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_READ_PAR_SERIAL_NO, parameterToAppend, 0 );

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
			const uint MELTAFEN_COMMAND_READ_PAR_SERIAL_NO = 2;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_READ_PAR_SERIAL_NO )
				return false;

			Encoding encoding = Encoding.ASCII;
			// Always takes exactly ten bytes from offset 4 regardless of parameterLength; ASCII
			// decoding turns bytes above 0x7F into '?'.
			deviceNb = encoding.GetString( parameter, 4, 10 );
			// Removes only trailing '\0' characters: a ten-byte field holding four characters and
			// six NULs yields a 4-character string, while leading or embedded NULs remain.
			deviceNb = deviceNb.TrimEnd('\0');

			this.commandResult = Result.Success;
			return true;
		}
	}
}
