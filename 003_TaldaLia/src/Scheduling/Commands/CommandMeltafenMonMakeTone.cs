using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
	/// <summary>
	/// Summary description for CommandMeltafenMonMakeTone.
	/// </summary>
	internal class CommandMeltafenMonMakeTone : CommandMeltafenMon
	{
		/// <summary>
		/// die moeglichen Toene die erzeugt werden koennen
		/// </summary>
		internal enum ToneTypes
		{
			/// <summary>
			/// Members are sent as their ordinal byte, so inserting or reordering entries changes
			/// what the device plays. BTYPE_NUMOF_TYPES is the count (14), not a tone.
			/// </summary>
			BTYPE_ACK,
			BTYPE_ERROR,
			BTYPE_VITAL_TEST_MOTION,
			BTYPE_VITAL_TEST_LIFE,
			BTYPE_STARTUP,
			BTYPE_TEST,
			BTYPE_TX_START_TONE_1,
			BTYPE_TX_START_TONE_2,
			BTYPE_TX_START_TONE_3,
			BTYPE_TX_START_TONE_4,
			BTYPE_RX_SYNTHETIC_NORM_BEEP,
			BTYPE_RX_SYNTHETIC_FAST_BEEP,
			BTYPE_RX_SYNTHETIC_TEST_BEEP,
			BTYPE_RX_FOUND_FIRST_BEACON,
			BTYPE_NUMOF_TYPES
		}

		/// <summary>
		/// die moeglichen Lautstaerken der Toene
		/// </summary>
		internal enum ToneVolumes
		{
			/// <summary>
			/// Sent as one byte. BVOL_NUMOF_VOLUMES (5) is the count, not a volume.
			/// </summary>
			BVOL_ZERO,  // 0 (silent)
			BVOL_1,
			BVOL_2,
			BVOL_3,
			BVOL_4,
			BVOL_NUMOF_VOLUMES
		}
		

		private ToneTypes toneType;
		public ToneTypes ToneType
		{
			get
			{	return this.toneType;	}
			set
			{	this.toneType = value;	}
		}

		private ToneVolumes toneVolume;
		public ToneVolumes ToneVolume
		{
			get
			{	return this.toneVolume;		}
			set
			{	this.toneVolume = value;	}
		}

		private byte numOfRepetion;
		public byte NumOfRepetion
		{
			get
			{	return this.numOfRepetion;	}
			set
			{	this.numOfRepetion = value;	}
		}


		public CommandMeltafenMonMakeTone
				(uint macAdr, ToneTypes toneType, ToneVolumes toneVolume, byte numOfRepetione)
			: base(macAdr)
		{
			this.ToneType		= toneType;
			this.ToneVolume		= toneVolume;
			this.NumOfRepetion	= numOfRepetione;
		}

		/// <summary>
		/// starts the command-transfer and reports the operation-result
		/// </summary>
		protected override Result Send()
		{
			// Bytes 0-3 stay zero, then type, volume and repetition count, one byte each. For
			// example, BTYPE_TEST at BVOL_2 three times gives 00 00 00 00 05 02 03.
			byte[] parameter = new byte[7];

			parameter[0] = 0;
			parameter[1] = 0;
			parameter[2] = 0;
			parameter[3] = 0;
			parameter[4] = (byte)this.ToneType;
			parameter[5] = (byte)this.ToneVolume;
			parameter[6] = this.NumOfRepetion;

			return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_MAKE_TONE, parameter);
		}

		/// <summary>
		/// method has to be called to handle the received meltafenMON commands
		/// will be called for each received TC_NBVMON command
		/// </summary>
		/// <param name="meltafenMonCommand"><code>MeltafenMonProtocol.NBVMON_COMMAND</code> that was received</param>
		/// <returns>true -> meltafenMonCommand was processed else false</returns>
		public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
		{
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
			{
				commandResult = Result.ErrorResponse;
				return true;
			}
	
			if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_MAKE_TONE)
			{	return false;	}

			// The reply carries nothing to check, so a matching command code is enough.
			commandResult = Result.Success;

			return true;
		}
	}
}
