/*
 * Reads configuration parameter 819 from the device and keeps its one-byte value as a WLinkModes.
 * Send puts the id into a four-byte little-endian request for TC_PARAMETER_READ.
 * ReceiveMeltafenMonCommand accepts only a TC_PARAMETER_READ answer that starts with the same id,
 * then casts the byte after the id into WLinkMode. A TC_ERROR reply gives ErrorResponse instead.
 */
using System;
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using static TaldaLia.Device.BeaconConfig;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonGetWLinkMode.
	/// </summary>
	internal class CommandMeltafenMonGetWLinkMode : CommandMeltafenMon
	{

		private WLinkModes wLinkMode;
		public WLinkModes WLinkMode
		{
			get
			{	return wLinkMode;	}
		}

		public CommandMeltafenMonGetWLinkMode(uint macAdr) : base(macAdr)
		{
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[4];
			// 819 is 0x333, so the request bytes are 0x33, 0x03, 0x00, 0x00, and a valid reply
			// repeats these before the value.
			ByteArrayHelper.WriteUInt32LittleEndian(819u, parameter, 0);

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
		}
		
		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
			{	return false;	}

			uint parameterId = 819u;
			if (parameter.Length < 4 || ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != parameterId)
			{
				// falsche parameter erwartung
				return false;
			}
			
			// wir erwarten ein 1 Byte wert
			wLinkMode = (WLinkModes)parameter[4];

			commandResult = Result.Success;

			return true;
		}
	}
}
