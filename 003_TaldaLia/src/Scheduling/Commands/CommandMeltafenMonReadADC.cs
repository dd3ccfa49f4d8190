/*
 * Reads one raw ADC value from the device. Send puts the chosen source number into byte 4 after
 * four zero bytes and issues TC_READ_ADC_VALUE. ReceiveMeltafenMonCommand turns bytes 4 and 5 of
 * the reply into AdcResult. The reply is not checked against the source that was requested.
 */
using TaldaLia.Protocol;
using TaldaLia.Auxiliary;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonReadADC.
	/// </summary>
	internal class CommandMeltafenMonReadADC : CommandMeltafenMon
	{
		/// <summary>
		/// Adc sources available
		/// </summary>
		internal enum AdcSources
		{
			/// <summary>
			/// Values repeat across the groups: AD_CON_TEMP1, HW_ADC_AMB_BRIGHT and
			/// AD_CON_AMB_BRIGHT are all 2, and AD_CON_MAG_X and AD_CON_DUT_CURRENT are both 4.
			/// Only the number is sent, so such names are identical on the wire and compare equal
			/// with ==.
			/// </summary>
			AD_CON_VBATT	= 1,
			AD_CON_TEMP1	= 2,
			AD_CON_TEMP2	= 3,
			AD_CON_MAG_X	= 4,
			AD_CON_MAG_Y	= 5,
			AD_CON_TX_LEVEL	= 7,

			AD_CON_DUT_CURRENT = 4,
			AD_CON_HW_INDEX	= 5,
			AD_CON_DUT_VOLTAGE = 7,

            HW_ADC_AMB_BRIGHT = 2,
            HW_ADC_VBATT      = 5,
            HW_ADC_U_TEST     = 8,
            HW_ADC_I_DUT      = 9,
            HW_ADC_U_REG      = 12,
            HW_ADC_HW_INDEX   = 14,
            HW_ADC_TEMPERATURE= 15,

            AD_CON_AMB_BRIGHT       = 2,
		}


		private ushort adcResult;
		public ushort AdcResult
		{
			get
			{	return this.adcResult;	}
		}


		private AdcSources adcSource;
		
		public CommandMeltafenMonReadADC(uint macAdr, AdcSources adcSource) : base(macAdr)
		{
			this.adcSource = adcSource;
		}
		
		protected override Result Send()
		{
			byte[] parameter = new byte[5];
			parameter[4] = (byte) this.adcSource;
			
			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_ADC_VALUE, parameter);
		}

		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{			
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}

			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_ADC_VALUE)
			{	return false;	}

			// Read as little-endian, so the bytes 0x34 then 0x12 give 0x1234, which is 4660.
			adcResult = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 4);
			commandResult = Result.Success;

			return true;
		}
	}
}
