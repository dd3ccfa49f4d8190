using System;
using System.Text;
using static TaldaLia.Device.BeaconInformation;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Get the inventory number.
	/// </summary>
	internal class CommandMeltafenMonGetInventoryNb : CommandMeltafenMon
	{
		public string InventoryNb { get { return this.inventoryNb; } }
		/// <summary>
		/// InventoryNb stays null until a successful reply.
		/// </summary>
		string inventoryNb;


		/// <summary>
		/// Constructor.
		/// </summary>
		public CommandMeltafenMonGetInventoryNb( uint macAdr )
			: base( macAdr )
		{
		}


		protected override Result Send()
		{
			// Parameter id 881 (0x371) is sent as 71 03 00 00 and must match the constant in
			// ReceiveMeltafenMonCommand.
			const uint MELTAFEN_COMMAND_READ_PAR_INVENTORY_NUMBER = 881;
			byte[] parameterToAppend = new byte[4];

			ByteArrayHelper.WriteUInt32LittleEndian( MELTAFEN_COMMAND_READ_PAR_INVENTORY_NUMBER, parameterToAppend, 0 );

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
			const uint MELTAFEN_COMMAND_READ_PAR_INVENTORY_NUMBER = 881;

			// On TC_ERROR inventoryNb is not assigned.
			if( meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR )
			{
				this.commandResult = Result.ErrorResponse;
				return true;
			}

			if( meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ )
				return false;

			if( parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian( parameter, 0 ) != MELTAFEN_COMMAND_READ_PAR_INVENTORY_NUMBER )
				return false;

			Encoding encoding = Encoding.ASCII;
			// The inventory number is a fixed field of ten ASCII bytes that starts after the
			// four-byte id.
			inventoryNb = encoding.GetString( parameter, 4, 10 );
			// Trailing NUL padding is removed, so "1234" followed by six NULs comes back as
			// "1234".
			inventoryNb = inventoryNb.TrimEnd('\0');

			this.commandResult = Result.Success;
			return true;
		}
	}
}
