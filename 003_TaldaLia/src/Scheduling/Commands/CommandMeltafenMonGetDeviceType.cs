/*
 * Asks a device for its type via parameter id 4 (payload 04 00 00 00) with TC_PARAMETER_READ, then
 * converts the fifth byte of the matching reply into a DeviceType. TC_ERROR ends the command with
 * ErrorResponse; other commands, or replies for a different id, return false.
 */
using System;
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	internal class CommandMeltafenMonGetDeviceType : CommandMeltafenMon
	{
		/// <summary>
		/// Written only by a matching read reply; an error reply leaves it at the enum default.
		/// </summary>
		public DeviceType Type { get; private set; }

		public CommandMeltafenMonGetDeviceType( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const uint MELTAFEN_COMMAND_READ_PAR_DEVICE_TYPE = 4;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_READ_PAR_DEVICE_TYPE, parameterToAppend, 0 );

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			const uint MELTAFEN_COMMAND_READ_PAR_DEVICE_TYPE = 4;

			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_READ_PAR_DEVICE_TYPE )
				return false;
		
			// A byte with no named DeviceType member still casts, giving an unnamed enum value.
			Type = (DeviceType)parameter[ 4 ];

			this.commandResult = Result.Success;
			return true;
		}
	}
}
