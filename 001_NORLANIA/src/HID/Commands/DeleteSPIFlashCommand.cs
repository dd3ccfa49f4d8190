using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
	/// <summary>
	/// Erases the SPI flash of the connected device by a dummy transfer; needs maintenance rights.
	/// The reply must start with the command, length 1 and status 0.
	/// </summary>
	public class DeleteSPIFlashCommand : ProtocolCommandBase
	{
		private static readonly byte[] deleteSPIFlashCommand = new byte[] { (byte)Protocol.SYVALIX_CONTROL_CMD.DELETE_SPIFLASH, 0x00 };

		private static readonly byte[] deleteSPIFlashRule = new byte[] { (byte)Protocol.SYVALIX_CONTROL_CMD.DELETE_SPIFLASH, 0x01, 0x00 };

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;
			protocol.SetPulseRule((byte[] received) =>
			{
				byte[] tmp = new byte[deleteSPIFlashRule.Length];
				Array.Copy(received, 0, tmp, 0, deleteSPIFlashRule.Length);
				return tmp.SequenceEqual(deleteSPIFlashRule);
			});

			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, deleteSPIFlashCommand, (byte)deleteSPIFlashCommand.Length))
			{
				protocol.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
			}
			else
			{
				// Erasing the flash takes a while, as programming it does in WriteStreamCommand.
				protocol.WaitForReceive(25000);
			}
		}
	}
}
