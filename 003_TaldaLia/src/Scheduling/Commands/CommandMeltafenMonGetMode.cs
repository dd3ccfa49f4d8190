/*
 * Reads the device mode through a TC_CONTROL_COMMAND rather than a parameter read: Send packs
 * control code 0xDF05 into the first two payload bytes, and the first four reply bytes become
 * Mode. Replies are matched on the command type only, not on any echoed code.
 */
using System;
using TaldaLia.Auxiliary;
using static TaldaLia.Device.BeaconConfig;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the device mode.
	/// </summary>
	internal class CommandMeltafenMonGetMode : CommandMeltafenMon
	{
		public Modes Mode { get { return this.mode; } }
		private Modes mode;

		public CommandMeltafenMonGetMode( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			const int MODE_OFFSET = 0xDF05;
			byte[] parameterToAppend = new byte[4];

			// 0xDF05 splits into 0x05 and then 0xDF, so the payload is 05 DF 00 00.
			parameterToAppend[0] = ((byte)(MODE_OFFSET & 0xFF));
			parameterToAppend[1] = ((byte)(MODE_OFFSET >> 8));
			//par1 is unused
			parameterToAppend[2] = 0;
			parameterToAppend[3] = 0;

			return this.SendMeltafenMon( this.ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND, parameterToAppend );
		}


		public override bool ReceiveMeltafenMonCommand( MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength )
		{
			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND )
				return false;

			// An empty control reply counts as an error response rather than being decoded.
			if( parameterLength == 0 )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			// BitConverter reads in the machine's byte order, which is little-endian on common
			// platforms, so 02 00 00 00 gives 2.
			this.mode = (Modes)BitConverter.ToUInt32( parameter, 0 );

			this.commandResult = Result.Success;
			return true;
		}
	}
}
