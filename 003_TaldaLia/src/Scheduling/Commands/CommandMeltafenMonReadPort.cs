using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonReadPort.
	/// </summary>
	internal class CommandMeltafenMonReadPort : CommandMeltafenMon
	{
		/// <summary>
		/// These masks apply to InputBits, except IO_HS_SENS_MASK, which EarphonePluged applies to
		/// IoPortBits.
		/// </summary>
		private const uint IO_KEY_CENTER_MASK		= 0x0800;
		private const uint IO_KEY_UP_MASK			= 0x0400;
		private const uint IO_KEY_DOWN_MASK			= 0x0200;
		private const uint IO_KEY_TX_MASK			= 0x0100;
		private const uint IO_HS_SENS_MASK			= 0x0008;
		private const uint IO_KEY_RX_MASK			= 0x0080;

		private int inputBits;
		public int InputBits
		{
			get
			{	return inputBits;	}
		}

		private byte ioPortBits;
		public byte IoPortBits
		{
			get
			{	return ioPortBits;	}
		}

		/// <summary>
		/// Wert ist im Abfragemoment 'true' falls die Up-Taste gedrückt ist, 'false' falls nicht.
		/// </summary>
		public bool ButtonUpPressed
		{
			// Keys are active low: a cleared bit means pressed.
			get
			{	return ((inputBits & IO_KEY_UP_MASK) == 0);	}
		}

		/// <summary>
		/// Wert ist im Abfragemoment 'true' falls die Down-Taste gedrückt ist, 'false' falls nicht.
		/// </summary>
		public bool ButtonDownPressed
		{
			get
			{	return ((inputBits & IO_KEY_DOWN_MASK) == 0);	}
		}

		/// <summary>
		/// Wert ist im Abfragemoment 'true' falls die Mark-Taste gedrückt ist, 'false' falls nicht.
		/// </summary>
		public bool ButtonMarkPressed
		{
			get
			{	return ((inputBits & IO_KEY_CENTER_MASK) == 0);	}
		}

		/// <summary>
		/// Wert ist im Abfragemoment 'true' falls der Kippschalter in der Send-Stellung
		/// ist, 'false' falls nicht.
		/// </summary>
		public bool SwitchPositionSend
		{
			// Send means the RX bit is clear and the TX bit is set; Search means both are set. For
			// example, bytes 80 01 00 00 give 0x0180, which reads as Search. Other combinations
			// make both properties false.
			get
			{	return ((inputBits & IO_KEY_RX_MASK) == 0) && ((inputBits & IO_KEY_TX_MASK) == IO_KEY_TX_MASK);	}
		}

		/// <summary>
		/// Wert ist im Abfragemoment 'true' falls der Kippschalter in der Search-Stellung
		/// ist, 'false' falls nicht.
		/// </summary>
		public bool SwitchPositionSearch
		{
			get
			{	return ((inputBits & IO_KEY_RX_MASK) == IO_KEY_RX_MASK) && ((inputBits & IO_KEY_TX_MASK) == IO_KEY_TX_MASK);	}
		}

        public bool EarphonePluged
        {
            get
            {   return (ioPortBits & (byte)IO_HS_SENS_MASK) == 0;   }
        }

		/// <summary>
		/// .ctor()
		/// </summary>
		/// <param name="macAdr"></param>
		public CommandMeltafenMonReadPort(uint macAdr) : base(macAdr)
		{}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[5];
			parameter[4] = 2;

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_PORT_BITS, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_PORT_BITS)
			{	return false;	}

			// IoPortBits is only the second reply byte, which is also bits 8-15 of InputBits.
			this.ioPortBits = parameter[5];
			this.inputBits = parameter[4] | (((int)parameter[5]) << 8) | (((int)parameter[6]) << 16) | (((int)parameter[7]) << 24);
			commandResult = Result.Success;

			return true;
		}
	}
}
