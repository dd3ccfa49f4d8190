/*
 * Reads the golden device serial number through parameter 2561 and TC_PARAMETER_READ. The matching
 * reply carries the id in its first four bytes followed by a ten-byte ASCII field, which becomes
 * GoldenDeviceSerialNb; a TC_ERROR reply sets ErrorResponse instead.
 */
using System.Text;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the serial number of the golden device that was used
	/// for last calibration.
	/// </summary>
	internal class CommandMeltafenMonGetGoldenDeviceSerialNb : CommandMeltafenMon
	{
		public string GoldenDeviceSerialNb { get { return this.goldenDeviceSerialNb; } }
		/// <summary>
		/// Initialised to an empty string, so GoldenDeviceSerialNb is not null before a reply is
		/// decoded.
		/// </summary>
		string goldenDeviceSerialNb = "";


		public CommandMeltafenMonGetGoldenDeviceSerialNb( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 2561 (0xA01) is sent as 01 0A 00 00 and must equal the constant in
			// ReceiveMeltafenMonCommand.
			const uint MELTAFEN_COMMAND_PAR_GOLD_BEACON_SERIAL_NO = 2561;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_PAR_GOLD_BEACON_SERIAL_NO, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_PAR_GOLD_BEACON_SERIAL_NO = 2561;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_PAR_GOLD_BEACON_SERIAL_NO )
				return false;

			Encoding encoding = Encoding.ASCII;
			// Unlike the device and inventory serial reads, the ten decoded characters are kept as
			// they are, including any trailing NUL characters, and bytes above 0x7F become '?'.
			this.goldenDeviceSerialNb = encoding.GetString( parameter, 4, 10 );

			this.commandResult = Result.Success;
			return true;
		}
	}
}
